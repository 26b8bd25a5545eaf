/*
 * Hosts a random-car animation built from a base car and labelled with the comparer spec, and
 * forwards the animation's completion event to onComplete. The animation plays only when
 * StartAnimation is called, which must come after Setup because the widget is created there.
 */
using System;
using UnityEngine;

public class PopupRandomCar : MetroPopupPage {
    public PopupRandomCar() {
        
    }

    private WidgetAnimationRandomCar _randomCarAnimation;

    public PopupRandomCar Setup(CarProfile baseCar, CarProfileComparerType spec, Action onComplete) {
        AddBackground(new MetroBackgroundSolid(MetroSkin.DarkMask));

        MetroLayout main = MetroLayout.Create(Direction.vertical);
        Add(main);
        
        // Create the Test Layout
        MetroLayout testLayout = MetroLayout.Create(Direction.horizontal);
        main.Add(testLayout);

        _randomCarAnimation = WidgetAnimationRandomCar.Create(baseCar);
		_randomCarAnimation.AnimationCompletedEvent += onComplete;
        _randomCarAnimation.SetText(spec);
        // Add it to the Layout
        main.Add(_randomCarAnimation);

        main.Add(MetroSpacer.Create(1));

        return this;
    }

    public void StartAnimation() {
        _randomCarAnimation.Play();
    }
}
