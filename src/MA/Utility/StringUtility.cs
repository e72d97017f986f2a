/*
 * Produces a shuffled copy of a string array by repeatedly drawing random source positions and
 * skipping any already taken, which are tracked in a parallel index array scanned linearly by
 * IndexUsed.
 */
using System;

namespace MA.Utility
{
    public class StringUtility
    {
        private static bool IndexUsed(int[] indexes, int arrayLength, int pos) 
        {
            for (int i=0; i<arrayLength; i++) 
            {
                if (indexes[i]==pos) 
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a randomized version of the passed array. Original is unchanged.
        /// </summary>
        /// <param name="source"></param>
        /// <returns></returns>
        public static string[] RandomizeStringArray(string[] source) 
        {
            string[] randomized = new string[source.Length];
            Random rand = new Random();
            int[] indexes = new int[source.Length];

            int indexFilledUpTo = 0;
            while (indexFilledUpTo < source.Length) 
            {
                int randomIndex = rand.Next(source.Length);  //[0, source.Length-1]
                // Only the first indexFilledUpTo entries are checked, since the rest are still
                // zero and would wrongly match position 0.
                if (IndexUsed(indexes, indexFilledUpTo, randomIndex)) 
                {  
                    continue;
                }
                indexes[indexFilledUpTo]=randomIndex;
                // Output slot i holds source[indexes[i]], so each source element appears exactly
                // once; an empty source returns an empty array.
                randomized[indexFilledUpTo]=source[randomIndex];
                indexFilledUpTo++;
            }
            return randomized;
        }

    }
}
