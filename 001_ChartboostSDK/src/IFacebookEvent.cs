/*
 * Lets an implementing type convert itself into FacebookEventData through ToFacebookEventData.
 */
using UnityEngine;


public interface IFacebookEvent
{
    FacebookEventData ToFacebookEventData();
}
