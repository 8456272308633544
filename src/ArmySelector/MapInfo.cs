/*
 * Describes one playable map as an asset: its scene, a preview sprite, and a name and description.
 * nameIsKey and descriptionIsKey decide, per field, whether the text is shown as written or used
 * as a Localization key.
 */
using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Mirror;

namespace ArmySelector
{
	[CreateAssetMenu(fileName = "New Map Info", menuName = "Managers/Map Info")]
	public class MapInfoSO : ScriptableObject
	{
		[SerializeField] private MapInfo mapInfo;

		public MapInfo Info { get => mapInfo; }
	}

	[System.Serializable]
	public class MapInfo
	{
		/// <summary>
		/// Mirror's Scene attribute shows a scene picker for this string in the inspector.
		/// </summary>
		[Scene, SerializeField] private string sceneName;
		[SpaceAttribute, SerializeField] private bool nameIsKey = true;
		[SpaceAttribute, SerializeField] private bool descriptionIsKey = true;
		[SerializeField] private Sprite previewSprite;
		[SerializeField] private string name;
		[SerializeField] private string description;

		public string SceneName { get => sceneName; }
		public Sprite PreviewSprite { get => previewSprite; }
		public string Name 
		{ 
			get
			{
				return nameIsKey ? Localization.Instance.GetPhrase(name) : name;
			}
		}
		public string Description
        {
			get
            {
				return descriptionIsKey ? Localization.Instance.GetPhrase(description) : description;
            }
        }
		

		/// <summary>
		/// Turns a build index into a bare scene name; for example, the path
		/// Assets/Scenes/Level1.unity becomes Level1.
		/// </summary>
		public static string GetSceneNameFromBuildIndex(int index)
		{
			return Path.GetFileNameWithoutExtension(SceneUtility.GetScenePathByBuildIndex(index));
		}
	}

}
