/*
 * Declares a three-value gender enum, including an Unknown option.
 */
using UnityEngine;

using Prime31;


namespace Prime31
{
    public enum FlurryGender
    {
        Male,
        Female,
        Unknown
    }
}
