/*
 * The contract for a tutorial step that can be shown and exposes a button.
 */
using System;

public interface ITutorial
{
    void Show(Action continuation);
    MetroButton GetButton();
}
