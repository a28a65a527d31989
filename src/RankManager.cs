/*
 * Converts a score into a rank from 0 to 100, using a fixed ascending table of 100 thresholds that
 * each grow about 1.2 times.
 */
using UnityEngine;

public class RankManager : MonoBehaviour {

    /// <summary>
    /// The values are long because the upper entries exceed int range. The lookup relies on them
    /// staying in ascending order.
    /// </summary>
    static long[] thresholds = new long[] {
    100,
    120,
    144,
    173,
    208,
    250,
    300,
    360,
    432,
    518,
    622,
    746,
    895,
    1074,
    1289,
    1547,
    1856,
    2227,
    2672,
    3206,
    3847,
    4616,
    5539,
    6647,
    7976,
    9571,
    11485,
    13782,
    16538,
    19846,
    23815,
    28578,
    34294,
    41153,
    49384,
    59261,
    71113,
    85336,
    102403,
    122884,
    147461,
    176953,
    212344,
    254813,
    305776,
    366931,
    440317,
    528380,
    634056,
    760867,
    913040,
    1095648,
    1314778,
    1577734,
    1893281,
    2271937,
    2726324,
    3271589,
    3925907,
    4711088,
    5653306,
    6783967,
    8140760,
    9768912,
    11722694,
    14067233,
    16880680,
    20256816,
    24308179,
    29169815,
    35003778,
    42004534,
    50405441,
    60486529,
    72583835,
    87100602,
    104520722,
    125424866,
    150509839,
    180611807,
    216734168,
    260081002,
    312097202,
    374516642,
    449419970,
    539303964,
    647164757,
    776597708,
    931917250,
    1118300700,
    1341960840,
    1610353008,
    1932423610,
    2318908332,
    2782689998,
    3339227998,
    4007073598,
    4808488318,
    5770185982,
    6924223178 };

    public static int GetRankFromScore(long score)
    {

        // Scores below the first entry, including negative scores, rank 0.
        if (score < thresholds[0]) return 0;

        // Scores at or above the last entry get rank 100.
        if (score >= thresholds[99]) return 100;

        // Returns how many thresholds the score has reached. For example, 130 passes 100 and 120
        // and stops at 144, giving rank 2.
        for(int i = 0; i < thresholds.Length; i++)
        {
            if (score < thresholds[i])
                return i;
        
        }

    return 0;
    }
}
