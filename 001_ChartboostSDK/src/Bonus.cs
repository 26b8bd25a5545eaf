/*
 * Reads a stat bonus, made of an increase and a relative part, from a JSON table; a null table
 * gives zero for both.
 */
using System.Collections;

public struct Bonus
{
    public float Increase;
    public float Relative;

    public static Bonus FromJsonData(Hashtable data)
    {
        Bonus bonus;
        bonus.Increase = 0f;
        bonus.Relative = 0f;

        if (data != null)
        {
            bonus.Increase = JsonUtil.ExtractFloat(data, "Increase", 0f, false);
            bonus.Relative = JsonUtil.ExtractFloat(data, "Relative", 0f, false);
        }

        return bonus;
    }
}
