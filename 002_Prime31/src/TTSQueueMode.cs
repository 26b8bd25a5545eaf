/*
 * Declares a two-value queue mode enum for text-to-speech calls.
 */
using UnityEngine;

public enum TTSQueueMode
{
    Flush,
    Add
}
