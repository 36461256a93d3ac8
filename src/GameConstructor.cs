using UnityEngine;

namespace CyneVik.GameConstructor
{
    /// <summary>
    /// The game's settings object: block tints and the main music.
    /// </summary>
    public class GameConstructor : SingletonPrefab<GameConstructor>
    {
        public Color colorMaterialBlock = Color.white;
        public Color colorMaterialSelectedBlock = Color.red;
        public AudioClip musicMain;
    }
}
