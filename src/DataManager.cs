using System;
using System.IO;
using LitJson;
using UnityEngine;

/// <summary>
/// Keeps the app's UserDataSet in one JSON file under Application.persistentDataPath.
/// </summary>
public static class DataManager {
	public const string FILE_NAME = "userdata.json";

	public static string GetFilePath() {
		return Path.Combine(Application.persistentDataPath, FILE_NAME);
	}

	public static void Save(UserDataSet dataSet) {
		string path = GetFilePath();
		Directory.CreateDirectory(Path.GetDirectoryName(path));
		File.WriteAllText(path, JsonMapper.ToJson(dataSet));
	}

	/// <summary>
	/// An empty set when nothing has been saved yet; null when the file cannot be read.
	/// </summary>
	public static UserDataSet Load() {
		string path = GetFilePath();
		if (!File.Exists(path)) {
			return new UserDataSet();
		}
		try {
			return JsonMapper.ToObject<UserDataSet>(File.ReadAllText(path));
		} catch (Exception e) {
			Debug.LogError("DataManager: cannot read " + path + ": " + e.Message);
			return null;
		}
	}

	public static void Delete() {
		string path = GetFilePath();
		if (File.Exists(path)) {
			File.Delete(path);
		}
	}
}
