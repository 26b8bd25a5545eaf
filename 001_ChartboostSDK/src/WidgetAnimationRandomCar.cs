/*
 * Builds a random-car reveal animation from a prefab, swapping placeholder objects for a car icon
 * and labels, and shows a slot-machine strip of three comparison spec names. Create loads the
 * prefab and runs Setup; SetText shows a given spec between its neighbours; Play starts a sound
 * before the base animation.
 */
using UnityEngine;

public class WidgetAnimationRandomCar : WidgetAnimation
{
    private const string PREFAB_PATH = "Animations/RandomCarAnimPrefab";
    private MetroLabel _previousSlotText;
    private MetroLabel _slotText;
    private MetroLabel _nextSlotText;

    /// <summary>
    /// Placeholder objects from the prefab; Setup swaps each one for a created widget and stores
    /// the new object back in the field.
    /// </summary>
    public GameObject baseCar;
    public GameObject slotMachineLabel;
    public GameObject previousSlotMachineLabel;
    public GameObject nextSlotMachineLabel;
    public GameObject wheelFireFX;
    public GameObject carNameLabel;
    public GameObject titleLabel;
    
    // Some synthaxic sugar
    public static WidgetAnimationRandomCar Create(CarProfile carProfile)
    {
        return CreateWidget<WidgetAnimationRandomCar>(PREFAB_PATH).Setup(carProfile);
    }

    private WidgetAnimationRandomCar Setup(CarProfile carProfile)
    {
        MetroIcon carWidget = WidgetIconCar.Create(carProfile, true, 0.75f);

        // If no car icon is created, all replacement is skipped and the prefab's placeholders
        // stay.
        if (carWidget != null)
        {
            ReplaceGameObject(baseCar, carWidget.gameObject);
            baseCar = carWidget.gameObject;

            MetroLabel titleMetroLabel = MetroLabel.Create("txt_popupRandomCarTitle");
            ReplaceGameObject(titleLabel, titleMetroLabel.gameObject);
            titleLabel = titleMetroLabel.gameObject;

            _slotText = MetroLabel.Create(string.Empty);
            _slotText.SetFont(MenuSkin.FontBig);
            ReplaceGameObject(slotMachineLabel, _slotText.gameObject);
            slotMachineLabel = _slotText.gameObject;

            _previousSlotText = MetroLabel.Create(string.Empty);
            _previousSlotText.SetFont(MenuSkin.FontBig);
            ReplaceGameObject(previousSlotMachineLabel, _previousSlotText.gameObject);
            previousSlotMachineLabel = _previousSlotText.gameObject;

            _nextSlotText = MetroLabel.Create(string.Empty);
            _nextSlotText.SetFont(MenuSkin.FontBig); 
            ReplaceGameObject(nextSlotMachineLabel, _nextSlotText.gameObject);
            nextSlotMachineLabel = _nextSlotText.gameObject;

            // Places the wheel fire effect below the back wheel by 35% of the wheel's rendered
            // height; e.g. a height of 1 puts it 0.35 units lower.
            Transform trBaseCar = baseCar.transform.FindChild("Pivot");
            Transform wheelBack = trBaseCar.transform.FindChild("WheelBack");
            wheelFireFX.transform.position = wheelBack.position + new Vector3(0, -0.35f * RendererBounds.ComputeBounds(wheelBack.transform).size.y, 0);

            MetroLabel carNameMetroLabel = MetroLabel.Create(carProfile.GetDisplayName());
            carNameMetroLabel.SetFont(MenuSkin.FontBig);
            ReplaceGameObject(carNameLabel, carNameMetroLabel.gameObject);
            carNameLabel = carNameMetroLabel.gameObject;
            // The car icon starts hidden.
            baseCar.SetActive(false);
        }

        return this;
    }

    public void SetText(CarProfileComparerType spec)
    {
        CarManager carManager = AutoSingleton<CarManager>.Instance;
        CarProfileComparerType[] specTypes = carManager.GetSpecTypes();
        // A spec not found in the list leaves specIndex at 0.
        int specIndex = 0;
        for (int i = 0; i < specTypes.Length; i++)
        {
            if (specTypes[i] == spec)
            {
                specIndex = i;
                break;
            }
        }

        // Adding the length before the second modulo wraps -1 to the last index: with 5 specs and
        // specIndex 0, (-1 % 5 + 5) % 5 = 4. nextIndex wraps forward the same way, so 4 goes to 0.
        int previousIndex = ((specIndex - 1) % specTypes.Length + specTypes.Length) % specTypes.Length;
        int nextIndex = (specIndex + 1) % specTypes.Length;

        CarProfileComparerType previousSlot = specTypes[previousIndex];
        CarProfileComparerType nextSlot = specTypes[nextIndex];

        _previousSlotText.SetText(carManager.GetCompareSpecName(previousSlot).Localize().ToUpper());
        _slotText.SetText(carManager.GetCompareSpecName(spec).Localize().ToUpper());
        _nextSlotText.SetText(carManager.GetCompareSpecName(nextSlot).Localize().ToUpper());
    }

    public override void Play()
    {
        // The slot sound starts before the base animation plays.
        PrefabSingleton<GameSoundManager>.Instance.PlaySlotRandomCar();

        base.Play();
    }
}
