/*
 * Save writes a container's downloaded files, then its list image, then a JSON of its texts along
 * with the folder path of its bundle. LoadContainers reads that JSON and image back into
 * containers with empty bundles. GetPathOfOfflineBundle later turns the stored bundle path into a
 * folder under files. A folder counts as a saved project only when its container.json exists, so a
 * save that stops partway is invisible to HasOfflineContainers, HasOfflineContainer and
 * LoadContainers. Save and DeleteContainer are coroutines.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Stores the projects saved for offline use under Application.persistentDataPath/Offline, one
/// folder per scene id: the downloaded files under files/ at their server paths, the list image as
/// image.png and the texts in container.json.
/// </summary>
public static class OfflineDataManager
{
	public const string FOLDER_NAME = "Offline";
	public const string FILES_FOLDER_NAME = "files";
	public const string TEXTS_FILE_NAME = "container.json";
	public const string IMAGE_FILE_NAME = "image.png";

	public static string GetRootPath()
	{
		return Path.Combine(Application.persistentDataPath, FOLDER_NAME);
	}

	public static string GetContainerPath(OfflineContainer container)
	{
		// Escaping keeps a scene id to one folder level; for example "a/b" becomes "a%2Fb".
		return Path.Combine(GetRootPath(), Uri.EscapeDataString(container.texts.sceneID));
	}

	public static bool HasOfflineContainers()
	{
		if (!Directory.Exists(GetRootPath()))
		{
			return false;
		}
		foreach (string dir in Directory.GetDirectories(GetRootPath()))
		{
			if (File.Exists(Path.Combine(dir, TEXTS_FILE_NAME)))
			{
				return true;
			}
		}
		return false;
	}

	public static bool HasOfflineContainer(OfflineContainer container)
	{
		return File.Exists(Path.Combine(GetContainerPath(container), TEXTS_FILE_NAME));
	}

	/// <summary>
	/// The folder of the saved files that stands for the project's bundle url: the part of the
	/// saved server paths up to and including the scene id, e.g. files/elnono3D/cat/1234.
	/// </summary>
	public static string GetPathOfOfflineBundle(OfflineContainer container)
	{
		string filesPath = Path.Combine(GetContainerPath(container), FILES_FOLDER_NAME);
		string textsPath = Path.Combine(GetContainerPath(container), TEXTS_FILE_NAME);
		if (File.Exists(textsPath))
		{
			JsonData json = JsonMapper.ToObject(File.ReadAllText(textsPath));
			// An empty value, stored when no saved file path held the scene id between slashes,
			// falls back to the files folder.
			string bundlePath = (string)json["bundlePath"];
			if (!string.IsNullOrEmpty(bundlePath))
			{
				return Path.Combine(filesPath, bundlePath);
			}
		}
		return filesPath;
	}

	public static IEnumerator Save(OfflineContainer container, MonoBehaviour caller)
	{
		string containerPath = GetContainerPath(container);
		string filesPath = Path.Combine(containerPath, FILES_FOLDER_NAME);
		string bundlePath = "";
		Directory.CreateDirectory(filesPath);

		foreach (OfflineFileInfo file in container.bundle.files)
		{
			// Leading slashes are dropped because Path.Combine returns a rooted second path by
			// itself, which would put the file outside filesPath.
			string relativePath = file.path.TrimStart('/');
			string filePath = Path.Combine(filesPath, relativePath);
			Directory.CreateDirectory(Path.GetDirectoryName(filePath));
			File.WriteAllBytes(filePath, file.data);

			if (bundlePath == "")
			{
				// Only the first matching file sets bundlePath; for elnono3D/cat/1234/a.bin with
				// id 1234 the index is 12 and Substring(0, 17) gives elnono3D/cat/1234. A path
				// that begins with the id has no slash before it and does not match.
				int sceneIndex = relativePath.IndexOf("/" + container.texts.sceneID + "/");
				if (sceneIndex > -1)
				{
					bundlePath = relativePath.Substring(0, sceneIndex + container.texts.sceneID.Length + 1);
				}
			}
			// A caller running this as a coroutine gets one frame between file writes.
			yield return null;
		}

		if (container.image != null)
		{
			File.WriteAllBytes(Path.Combine(containerPath, IMAGE_FILE_NAME), container.image.EncodeToPNG());
		}

		JsonData json = new JsonData();
		json["title"] = container.texts.title ?? "";
		json["description"] = container.texts.description ?? "";
		json["lexikonID"] = container.texts.lexikonID ?? "";
		json["sceneID"] = container.texts.sceneID ?? "";
		json["languageID"] = container.texts.languageID ?? "";
		// The expiry date is saved as its tick count in a string, and LoadContainers turns it back
		// into a DateTime with long.Parse.
		json["dateUntilValid"] = container.texts.dateUntilValid.Ticks.ToString();
		json["bundlePath"] = bundlePath;
		// This file is written last, so the folder counts as saved only after all files and the
		// image are on disk.
		File.WriteAllText(Path.Combine(containerPath, TEXTS_FILE_NAME), json.ToJson());
	}

	public static List<OfflineContainer> LoadContainers(MonoBehaviour caller)
	{
		List<OfflineContainer> result = new List<OfflineContainer>();
		// Without the root folder nothing has been saved, so the list comes back empty.
		if (!Directory.Exists(GetRootPath()))
		{
			return result;
		}
		foreach (string dir in Directory.GetDirectories(GetRootPath()))
		{
			string textsPath = Path.Combine(dir, TEXTS_FILE_NAME);
			// Folders without container.json, such as a save that stopped before its end, are
			// skipped.
			if (!File.Exists(textsPath))
			{
				continue;
			}
			JsonData json = JsonMapper.ToObject(File.ReadAllText(textsPath));
			TextsStruct texts = new TextsStruct(
				(string)json["title"],
				(string)json["description"],
				(string)json["lexikonID"],
				(string)json["sceneID"],
				(string)json["languageID"],
				new DateTime(long.Parse((string)json["dateUntilValid"])));

			Texture2D image = null;
			string imagePath = Path.Combine(dir, IMAGE_FILE_NAME);
			if (File.Exists(imagePath))
			{
				// LoadImage replaces the 2x2 size with the PNG's own size.
				image = new Texture2D(2, 2);
				image.LoadImage(File.ReadAllBytes(imagePath));
			}
			// The two-argument constructor gives an empty bundle; the saved files stay on disk and
			// are reached through GetPathOfOfflineBundle.
			result.Add(new OfflineContainer(image, texts));
		}
		return result;
	}

	public static IEnumerator DeleteContainer(OfflineContainer container, MonoBehaviour caller)
	{
		string containerPath = GetContainerPath(container);
		if (Directory.Exists(containerPath))
		{
			// The recursive delete removes the files, the image and the JSON together.
			Directory.Delete(containerPath, true);
		}
		yield return null;
	}
}
