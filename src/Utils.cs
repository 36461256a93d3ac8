using System.Text.RegularExpressions;
using UnityEngine;

namespace CyneVik.Utils
{
    public static class Utils
    {
        /// <summary>
        /// The first number in a name, e.g. 12 for "Block12(Clone)"; 0 when there is none.
        /// </summary>
        public static int ExtractNumber(string name)
        {
            Match match = Regex.Match(name, @"\d+");
            return match.Success ? int.Parse(match.Value) : 0;
        }

        public static void ClearChildTransforms(Transform parent)
        {
            for (int i = parent.childCount - 1; i >= 0; i--)
            {
                Object.Destroy(parent.GetChild(i).gameObject);
            }
        }

        /// <summary>
        /// Shuffles the array in place with UnityEngine.Random and returns it.
        /// </summary>
        public static T[] Shuffle<T>(T[] array)
        {
            for (int i = array.Length - 1; i > 0; i--)
            {
                int j = Random.Range(0, i + 1);
                (array[i], array[j]) = (array[j], array[i]);
            }
            return array;
        }
    }
}
