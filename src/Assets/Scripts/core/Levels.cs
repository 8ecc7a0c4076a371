/*
 * Keeps a map from a level key to its scene asset path. The map is built on the first call to List
 * and reused after that.
 */
using System.Collections.Generic;

public static class Levels {
	static Dictionary<string, string> s_levelsList = null;
	
    static void Create() {
        s_levelsList = new Dictionary<string, string> { 
            { "scene_pairs", "Assets/scenes/scene_pairs/scene_pairs.unity" },
        };
    	
    }
    
    public static Dictionary<string, string> List() {
        if (s_levelsList == null) {
	        Create();	
		}
		return s_levelsList;		
	}
}
