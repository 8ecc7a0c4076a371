// Stand-in for what the Unity player would draw: what is shown, screen by screen, in words.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Player
{
	public static class Look
	{
		// The object of that name (NAME, or NAME#n for the n-th of the name in the order look shows them), shown or not.
		public static GameObject Find(string name)
		{
			int n = 1;
			int hash = name.LastIndexOf('#');
			if (hash > 0 && int.TryParse(name.Substring(hash + 1), out n))
			{
				name = name.Substring(0, hash);
			}
			return Roots().SelectMany(Hierarchy).Where(go => go.name == name).Skip(n - 1).FirstOrDefault();
		}

		// The scenes' roots, the front one first.
		static IEnumerable<GameObject> Roots()
		{
			return PlayerLoop.objects.Where(go => go.transform.parent == null).OrderBy(go => go.transform.position.z);
		}

		static IEnumerable<GameObject> Hierarchy(GameObject go)
		{
			yield return go;
			for (int i = 0; i < go.transform.childCount; i++)
			{
				foreach (GameObject child in Hierarchy(go.transform.GetChild(i).gameObject))
				{
					yield return child;
				}
			}
		}

		public static void Write(TextWriter output)
		{
			output.WriteLine("window " + UnityEngine.Screen.width + "x" + UnityEngine.Screen.height + (UnityEngine.Screen.fullScreen ? ", full screen" : "") + ", " + (Cursor.visible ? "system" : "custom") + " cursor");
			foreach (GameObject root in Roots().Where(go => go.activeSelf))
			{
				var source = root.GetComponent<AudioSource>();
				if (source != null && !source.isPlaying && root.GetComponent<MonoBehaviour>() == null)
				{
					continue;
				}
				var screen = root.GetComponent<Screen>();
				if (screen != null && screen.opacity == 0f)
				{
					output.WriteLine("== " + root.name + " (faded out)");
					continue;
				}
				output.WriteLine("== " + Describe(root));
				for (int i = 0; i < root.transform.childCount; i++)
				{
					WriteShown(output, root.transform.GetChild(i).gameObject, "  ");
				}
			}
		}

		static void WriteShown(TextWriter output, GameObject go, string indent)
		{
			Vector3 p = go.transform.position;
			Renderer renderer = go.GetComponent<Renderer>();
			if (!go.activeSelf)
			{
				return;
			}
			bool onScreen = p.x >= 0 && p.y >= 0 && p.x <= UnityEngine.Screen.width && p.y <= UnityEngine.Screen.height;
			if (onScreen && (renderer == null || renderer.enabled))
			{
				output.WriteLine(indent + Describe(go));
			}
			for (int i = 0; i < go.transform.childCount; i++)
			{
				WriteShown(output, go.transform.GetChild(i).gameObject, indent + "  ");
			}
		}

		// Name, type, position, and the text, frame, opacity and state where the object has them.
		public static string Describe(GameObject go)
		{
			Component main = go.GetComponent<MonoBehaviour>() ?? go.GetComponent<AudioSource>() ?? go.GetComponent<TextMesh>() ?? (Component)go.GetComponent<Renderer>();
			var parts = new List<string> { go.name, main == null ? "GameObject" : main.GetType().Name, go.transform.position.ToString() };
			TextMesh text = go.GetComponent<TextMesh>();
			if (text != null)
			{
				parts.Add("\"" + text.text.Replace("\n", "\\n") + "\"");
			}
			var sprite = main as Sprite;
			if (sprite != null && sprite.texture != null && sprite.texture.name.Length > 0)
			{
				parts.Add("picture " + sprite.texture.name);
			}
			if (sprite != null && sprite.framesCount > 1)
			{
				parts.Add("frame " + sprite.frame + "/" + sprite.framesCount);
			}
			var element = main as GameElement;
			float opacity = element != null ? element.opacity : text != null ? text.color.a : 1f;
			if (opacity != 1f)
			{
				parts.Add("opacity " + opacity.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			}
			if (main is CheckBox)
			{
				parts.Add(((CheckBox)main).Value ? "checked" : "unchecked");
			}
			if (main is ScrollBar)
			{
				parts.Add("value " + ((ScrollBar)main).Value.ToString("0.##", System.Globalization.CultureInfo.InvariantCulture));
			}
			if (main is AudioSource && ((AudioSource)main).isPlaying)
			{
				var source = (AudioSource)main;
				parts.Add("playing " + source.clip.name + " at volume " + source.volume.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
			}
			if (main is MouseResponder && !((MouseResponder)main).enabled)
			{
				parts.Add("disabled");
			}
			return string.Join("  ", parts);
		}
	}
}
