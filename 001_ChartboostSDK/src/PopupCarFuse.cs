/*
 * Popup that plays the car fuse animation for the fused cars, the base car and the result, with an
 * OK button underneath. The three-argument overload forwards a null callback. OK pops the page
 * first, then runs the optional callback.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class PopupCarFuse : MetroPopupPage
{
	public PopupCarFuse()
	{
	}

    public PopupCarFuse Setup(CarProfile baseCar, CarProfile resultCar, List<CarProfile> fusedCars)
    {
        return Setup(baseCar, resultCar, fusedCars, null);
    }
    
    public PopupCarFuse Setup(CarProfile baseCar, CarProfile resultCar, List<CarProfile> fusedCars, Action onBtnClick)
	{
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

		MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);

        main.Add(MetroSpacer.Create(0.4f));
        main.Add(WidgetAnimationFuseCars.Create(fusedCars, baseCar, resultCar));

        MetroButton btnOK = MetroButton.Create(new MetroStyleMenuButton(MenuSkin.ColorButtonRed, MenuSkin.FontBig),"txt_ok");
        btnOK.SetPadding(0.3f, 0.1f);
        btnOK.SetMass(0.3f);
        btnOK.OnButtonClicked += () => 
        {
            // Because the pop happens first, anything the callback pushes stays on the menu stack.
            AutoSingleton<MetroMenuStack>.Instance.Pop();
            if (onBtnClick != null)
            {
                onBtnClick();
            }
        };

        main.Add(btnOK);
        main.Add(MetroSpacer.Create(0.1f));

		return this;
	}
}
