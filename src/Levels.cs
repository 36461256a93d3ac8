/*
 * Holds the level list and the prefabs and textures for six block kinds. It also maps
 * level-definition symbols to state numbers.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Levels : Singleton<Levels> {

    public bool isPaintingMode = false;

    public bool showingChangeRuntime;

    public List<Level> levels;

    public GameObject block1_Prefab;
	public GameObject block2_Prefab;
	public GameObject block3_Prefab;
	public GameObject block4_Prefab;
	public GameObject block5_Prefab;
	public GameObject block6_Prefab;

    public Texture2D gridEmpty_Texture;
	public Texture2D block1_Texture;
	public Texture2D block2_Texture;
	public Texture2D block3_Texture;
	public Texture2D block4_Texture;
	public Texture2D block5_Texture;
	public Texture2D block6_Texture;
    
	public int selected = 0;
	public string[] options = new string[3] { "Option1", "Option2", "Option3" };

    /// <summary>
    /// Returns the symbol's position in Symbols.symbols. A symbol that is not found maps to 0, the
    /// same as the first entry, so the two cannot be told apart.
    /// </summary>
    public int SymbolToState(char symbol)
    {
        int counter = 0;
        foreach(char letter in Symbols.symbols)
        {
            if(letter == symbol)
            {
                return counter;
            }
            ++counter;
        }

        return 0;
    }
}
