/// <summary>
/// Stunt event kinds, with none at 0 as the default, through handsFreeLanding at 17.
/// </summary>
public enum StuntEvent
{
    none,
    backWheelie,
    frontWheelie,
    bigAir,
    hangTime,
    longJump,
    frontFlip,
    backFlip,
    perfectLanding,
    greatLanding,
    goodLanding,
    landing,
    wheelieLanding,
    closeCall,
    longSlam,
    tumbler,
    perfectSlamLanding,
    handsFreeLanding,
}
