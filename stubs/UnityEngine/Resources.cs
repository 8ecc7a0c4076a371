// Stand-in for Unity's UnityEngine.Resources: the files under Application.dataPath/Resources, by
// path with forward slashes and no extension (.png and .jpg are a Texture2D, .txt, .xml and .bytes a
// TextAsset, .wav an AudioClip), each loaded once; LoadAll gives a folder's assets sorted by name.
// Prefabs are registered by the player, since Unity's prefab files are not part of the code.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	public static class Resources
	{
		static readonly Dictionary<string, Object> s_loaded = new Dictionary<string, Object>();
		static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();

		static string root
		{
			get { return Path.Combine(Application.dataPath, "Resources"); }
		}

		public static Object Load(string path)
		{
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object
		{
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance)
		{
			GameObject prefab;
			if (s_prefabs.TryGetValue(path, out prefab))
			{
				return systemTypeInstance.IsInstanceOfType(prefab) ? prefab : null;
			}
			string file = Path.Combine(root, path);
			string folder = Path.GetDirectoryName(file);
			if (Directory.Exists(folder))
			{
				foreach (string candidate in Files(folder))
				{
					if (AssetName(candidate) == Path.GetFileName(file))
					{
						Object asset = LoadFile(candidate);
						if (systemTypeInstance.IsInstanceOfType(asset))
						{
							return asset;
						}
					}
				}
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var assets = new List<T>();
			string folder = Path.Combine(root, path.TrimEnd('/'));
			if (Directory.Exists(folder))
			{
				foreach (string file in Files(folder))
				{
					T asset = AssetName(file) == null ? null : LoadFile(file) as T;
					if (asset != null)
					{
						assets.Add(asset);
					}
				}
			}
			return assets.ToArray();
		}

		public static void UnloadUnusedAssets()
		{
			s_loaded.Clear();
		}

		// The player registers a prefab under its path.
		public static void AddPrefab(string path, GameObject prefab)
		{
			PlayerLoop.MakeAsset(prefab);
			s_prefabs[path] = prefab;
		}

		static string[] Files(string folder)
		{
			string[] files = Directory.GetFiles(folder);
			Array.Sort(files, StringComparer.Ordinal);
			return files;
		}

		static string AssetName(string file)
		{
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".png":
				case ".jpg":
				case ".txt":
				case ".xml":
				case ".bytes":
				case ".wav":
					return Path.GetFileNameWithoutExtension(file);
				default:
					return null;
			}
		}

		static Object LoadFile(string file)
		{
			Object asset;
			if (!s_loaded.TryGetValue(file, out asset))
			{
				byte[] data = File.ReadAllBytes(file);
				switch (Path.GetExtension(file).ToLowerInvariant())
				{
					case ".png":
					case ".jpg":
						var texture = new Texture2D(0, 0);
						texture.LoadImage(data);
						asset = texture;
						break;
					case ".wav":
						asset = new AudioClip(data);
						break;
					default:
						asset = new TextAsset(data);
						break;
				}
				asset.name = AssetName(file);
				s_loaded[file] = asset;
			}
			return asset;
		}
	}
}
