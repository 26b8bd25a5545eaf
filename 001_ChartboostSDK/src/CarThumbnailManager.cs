/*
 * Queues car and body thumbnail requests and renders them one at a time through a
 * CarThumbnailGenerator loaded from Resources. PNG results are stored in ContentCache for a week
 * under keys derived from the car's look. Each request's callback ends in OnThumbnailCreated,
 * which clears the in-progress flag and starts the next request, so a request that never reaches
 * it stalls the queue. A progress popup opens once seven or more requests are waiting and closes
 * when the queue drains.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;

public class CarThumbnailManager : AutoSingleton<CarThumbnailManager>
{
    /// <summary>
    /// 604,800 seconds.
    /// </summary>
    public const long CACHE_TTL_IN_SECONDS = 7 * 24 * 3600;
    const int NUM_REQUESTS_POPUP_TRIGGER = 7;
    const string PATH = "CarThumbnails/CarThumbnailCreatorPrefab";

    private CarThumbnailGenerator _generator;
    private Queue<CarThumbnailRequest> _requests;
    private bool _thumbnailInProgress;

    bool _showingPopup;
    bool _hidingPopup;
    PopupThumbnailsGeneration _popup;

    protected override void OnAwake ()
    {
        base.OnAwake ();

        GameObject go = (GameObject)Instantiate(Resources.Load(PATH), Vector3.zero, Quaternion.identity);
        _generator = go.GetComponent<CarThumbnailGenerator>();
        _requests = new Queue<CarThumbnailRequest>();
    }

    public void CreateCarThumbnail(CarProfile car, bool forceCreation=false)
    {
        Action<Texture2D> thumbnailCreatedAction = new Action<Texture2D>(
            (texture) =>
            {
                if (texture != null)
                {
                    // The key is computed when the render finishes, so a car changed in the
                    // meantime is stored under its new key.
                    ContentCache.Put(CreateCacheKey(car), texture.EncodeToPNG(), null, CACHE_TTL_IN_SECONDS);
                    // invoke the local thumbnail changed about page event
                    car.InvokeChangeListener("thumbnail");
                }
                // Also called for null textures, so a failed render still advances the queue.
                OnThumbnailCreated();
            });
        AddThumbnailRequest(car, thumbnailCreatedAction, forceCreation );
    }

    public void CreateCarThumbnail(BodyConfig config)
    {
        // A temporary car built from the body and the default wheel is rendered, and its result is
        // cached under the body key, not a car key.
        CarProfile car = CarProfileFactory.CreateBasedOnConfigIDs(config.BodyID);
        Action<Texture2D> thumbnailCreatedAction = new Action<Texture2D>(
            (texture) =>
            {
                if (texture != null)
                {
                    ContentCache.Put(CreateCacheKey(config), texture.EncodeToPNG(), null, CACHE_TTL_IN_SECONDS);
                    // invoke the local thumbnail changed about page event
                    GameEvents.OnBodyThumbnailCreated(config);
                }
                OnThumbnailCreated();
            });
        
        AddThumbnailRequest(car, thumbnailCreatedAction, false);
    }

    private void AddThumbnailRequest(CarProfile car, Action<Texture2D> thumbnailCreatedAction, bool force)
    {
        CarThumbnailRequest request = new CarThumbnailRequest(car, thumbnailCreatedAction, force);
        _requests.Enqueue( request );
        // Opens the popup only when none is shown or opening. _showingPopup covers the frame
        // ShowPopupCR waits before the popup exists.
        if (_popup == null && !_showingPopup && _requests.Count >= NUM_REQUESTS_POPUP_TRIGGER)
        {   //too many, lets show our progress
            StartCoroutine(ShowPopupCR());
        }
        else if (_popup != null)
        {
            // Cancels a pending hide, which makes HidePopupCR leave the popup up, and restarts the
            // counts at zero done out of the waiting requests.
            if (_hidingPopup)
            {   //were hiding, lets reset it instead
                _hidingPopup = false;
                _popup.Reset(0, _requests.Count);
            }
            else
            {   //otherwise, lets just add one
                _popup.AddTodo();
            }
        }
        // Starts this request at once only when nothing is rendering.
        ProcessQueue();
    }

    public void DeleteCarThumbnail(CarProfile car)
    {
        string cacheKey = CreateCacheKey(car);
        ContentCache.Delete(cacheKey);
    }

    /// <summary>
    /// Runs after every request, whether rendered or skipped. An empty queue here means the last
    /// request has finished, because the current request was dequeued before it started.
    /// </summary>
    void OnThumbnailCreated()
    {
        if (_popup != null)
        {
            _popup.AddDone();
            if (_requests.Count <= 0)
            {
                StartCoroutine(HidePopupCR());
            }
        }
        _thumbnailInProgress = false;
        ProcessQueue();
    }


    private IEnumerator ShowPopupCR()
    {
        _showingPopup = true;
        yield return null; //wait a frame to allow everything to be setup properly
        // Sized to the queue as it stands after the one-frame wait.
        _popup = MetroMenuPage.Create<PopupThumbnailsGeneration>().Setup(0, _requests.Count);
        MetroMenuStack.Instance.Push(_popup, MetroAnimation.popup);
        _showingPopup = false;
    }

    private IEnumerator HidePopupCR()
    {
        _hidingPopup = true;
        // Waits until the popup is on top of the menu stack, so Pop removes it and not another
        // page. A new request clears _hidingPopup and ends the wait without popping.
        while (_hidingPopup && _popup != null && MetroMenuStack.Instance.Peek() != _popup)
        {
            yield return null;
        }

        if (_hidingPopup)
        {
            MetroMenuStack.Instance.Pop(MetroAnimation.popup);
            _popup = null;
        }
        _hidingPopup = false;
    }

    private void ProcessQueue()
    {
        if (_thumbnailInProgress)
            return;

        if (_requests.Count > 0)
        {
            _thumbnailInProgress = true;
            CarThumbnailRequest request = _requests.Dequeue();
            CreateThumbnail( request );
        }
    }

    private void CreateThumbnail(CarThumbnailRequest request)
    {
        Texture2D texture = GetThumbnail(request.CarProfile);
        // A cached thumbnail skips rendering unless forced. The request's callback is not invoked,
        // so the cache and change listeners are left as they were.
        if (texture != null && false == request.ForceCreation)
        {
            OnThumbnailCreated();
        }
        else
        {
            _generator.CreateCarThumbnail( request.CarProfile, request.ThumbnailCreatedEvent);
        }
        if (texture != null)
        {
            // The texture was loaded only to test for a cached entry and is released here.
            Destroy(texture);
        }
    }

    /// <summary>
    /// Includes UID, body, every add-on and both colours, so changing any of them points to a new
    /// cache entry. DeleteCarThumbnail rebuilds the key from the car's current state, so it removes
    /// only that entry.
    /// </summary>
    private static string CreateCacheKey(CarProfile car)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append("thumb");
        builder.Append(car.GetUID());
        builder.Append(car.GetBodyConfig().BodyID);
        foreach (AddOnConfig config in car.GetAddOnConfigs())
        {
            builder.Append(config.AddOnID);
        }
        builder.Append(car.GetPrimaryColor().ToString());
        builder.Append(car.GetSecondaryColor().ToString());
        return builder.ToString();
    }

    private static string CreateCacheKey(BodyConfig config)
    {
        return "thumb" + config.BodyID;
    }
    
    public static Texture2D GetThumbnail(CarProfile car)
    {
        return GetThumbnail(CreateCacheKey(car));
    }

    public static Texture2D GetThumbnail(BodyConfig config)
    {
        return GetThumbnail(CreateCacheKey(config));
    }

    /// <summary>
    /// Decodes the cached PNG into a new texture on each call; the caller owns the texture and must
    /// destroy it, as CreateThumbnail does.
    /// </summary>
    private static Texture2D GetThumbnail(string cacheKey)
    {
        CachedContent content = ContentCache.GetUnsafe( cacheKey );
        if (content != null)
        {
            // Create a 4x4 texture since we don't really 
            // care about its size as LoadImage will resize it anyway
            var texture = new Texture2D(4, 4, TextureFormat.RGBA32, false);
            texture.LoadImage(content.Data);
            texture.wrapMode = TextureWrapMode.Clamp;
            return texture;
        }
        return null;
    }

}

/// <summary>
/// Holder for one queued render: the car, the callback to run with the texture, and whether to
/// render even when a cached thumbnail exists.
/// </summary>
public class CarThumbnailRequest
{
    public CarThumbnailRequest(CarProfile profile, Action<Texture2D> onCompletedEvent, bool force)
    {
        CarProfile = profile;
        ThumbnailCreatedEvent = onCompletedEvent;
        ForceCreation = force;
    }

    public CarProfile CarProfile
    {
        get;
        set;
    }

    public bool ForceCreation
    {
        get;
        set;
    }

    public Action<Texture2D> ThumbnailCreatedEvent
    {
        get;
        set;
    }
}
