/*
 * Click error kinds in the ChartboostSDK namespace, UriInvalid at 0 through Internal at 3.
 */
using UnityEngine;

namespace ChartboostSDK
{
    public enum CBClickError
    {
        UriInvalid, UriUnrecognized, AgeGateFailure, Internal
    }
}
