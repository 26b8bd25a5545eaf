/*
 * Popup showing a car's name and large icon, plus a share button when the car is owned or in the
 * showroom. Sharing spawns a prefab that renders the car scene to a texture, saves it as a PNG
 * under persistent data, passes the file to the Android share call and then closes the popup. A
 * pair of blocking-operation events brackets this asynchronous chain: it starts on click and ends
 * inside the save callback.
 */
using UnityEngine;
using System;
public class PopupCarZoom : PopupBase
{
    public PopupCarZoom()
    {
    }

    public PopupCarZoom Setup(CarProfile car)
    {
        Setup(0.5f, 1f);

        MetroLabel header = MetroLabel.Create(MetroStyle.Title, car.GetDisplayName());
        header.SetFixedSize(TITLE_FIXED_HEIGHT);
        _content.Add(header);

        // When no icon is created, an empty spacer takes its place so the layout keeps the same
        // rows.
        MetroIcon graphic = WidgetIconCar.Create(car, true, 1f);
        if (graphic != null)
        {
            _content.Add(graphic);
        }
        else
        {
            //insert empty spacer
            _content.Add(MetroSpacer.Create());
        }

        // The share button is offered only for cars the player has or that the showroom contains.
        if (AutoSingleton<CarManager>.Instance.HasCar(car) || AutoSingleton<CarManager>.Instance.ShowroomContainsCar(car) )
        {
            SetupSharingButton(car);
        }

        _content.Add(MetroSpacer.Create(0.1f));
        AddStatusBar();
        AddPopupCloseButton(null);
        return this;
    }
    
    private void SetupSharingButton(CarProfile car)
    {
        //Share Button
        MetroButton shareButton = MetroButton.Create(new MetroStyleMenuButtonPadded(MenuSkin.ColorButtonBlue, MenuSkin.FontBig), "txt_shareTwitter");
        shareButton.SetPadding(2f, 0.2f);
        shareButton.SetFixedSize(BTN_FIXED_HEIGHT);

        shareButton.OnButtonClicked += () =>
        {
            Action<Texture2D> textureCreatedEvent = texture => 
            {
                // A fixed file name is used, so each share overwrites the previous image.
                texture.SaveToPNG(Application.persistentDataPath + "/share.png", filePath => {
                    AndroidNative.Share("txt_shareTwitterMessage".Localize(car.GetDisplayName().Localize()), filePath);
                    // The blocking operation ends and the popup closes only after the share call
                    // is made from the save callback.
                    SystemEvents.OnBlockingSyncOpEnded();
                    AutoSingleton<MetroMenuStack>.Instance.Pop();  
                });                
            };

            SystemEvents.OnBlockingSyncOpStarted();
            CreateCarShareTexture(car, textureCreatedEvent);
        };

        _content.Add(shareButton);
    }

    /// <summary>
    /// Instantiates the scene-creator prefab from Resources. The wrapped callback forwards the
    /// texture and then destroys the spawned object, so it lives only until the texture is
    /// produced.
    /// </summary>
    private void CreateCarShareTexture(CarProfile car, Action<Texture2D> textureCreatedEvent)
    {
        GameObject go =
            Instantiate(Resources.Load("Sharing/TwitterSceneCreatorPrefab"), Vector3.zero, Quaternion.identity) as
                GameObject;

        CarTwitterSceneGenerator carSceneGenerator = go.GetComponent<CarTwitterSceneGenerator>();

        Action<Texture2D> onSceneTextureCreated = texture  =>
        {
            if (textureCreatedEvent != null)
            {
                textureCreatedEvent(texture);
            }

            Destroy(go);
        };

        carSceneGenerator.CreateTwitterScene(car, onSceneTextureCreated);
    }
}
