using System;
using UnityEngine;

public class PopupRandomCar : MetroPopupPage {
    public PopupRandomCar() {
        
    }

    private WidgetAnimationRandomCar _randomCarAnimation;

    public PopupRandomCar Setup(CarProfile baseCar, CarProfileComparerType spec, Action onComplete) {
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

        MetroLayout a = MetroLayout.Create(Direction.vertical);
        Add(a);
        
        // Create the Test Layout
        MetroLayout b = MetroLayout.Create(Direction.horizontal);
        a.Add(b);

        _randomCarAnimation = WidgetAnimationRandomCar.Create(baseCar);
		// onComplete fires when the reveal animation finishes, which only starts when
		// StartAnimation is called.
		_randomCarAnimation.AnimationCompletedEvent += onComplete;
        _randomCarAnimation.SetText(spec);
        // Add it to the Layout
        a.Add(_randomCarAnimation);

        a.Add(MetroSpacer.Create(1));

        return this;
    }

    public void StartAnimation() {
        // Setup must be called first; otherwise the animation field is null.
        _randomCarAnimation.Play();
    }
}
