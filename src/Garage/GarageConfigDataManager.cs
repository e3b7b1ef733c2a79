using System.IO;
using System.Xml.Serialization;
using UnityEngine;

namespace Garage
{
	/// Loads the garage config from an XML file under persistentDataPath (fresh when there is none)
	/// and saves it when the application quits.
	public class GarageConfigDataManager : MonoBehaviour
	{
		public const string FileName = "GarageConfig.xml";

		private static GarageConfigDataManager instance;
		/// Found in the scene or created, so another component's Awake can read it.
		public static GarageConfigDataManager Instance
		{
			get
			{
				if(instance == null)
				{
					instance = FindObjectOfType<GarageConfigDataManager>();
					if(instance == null)
						instance = new GameObject("GarageConfigDataManager").AddComponent<GarageConfigDataManager>();
				}
				return instance;
			}
		}

		private GarageConfig config;
		public GarageConfig Config
		{
			get
			{
				if(config == null)
					config = Load();
				return config;
			}
		}

		static string FilePath
		{
			get { return Path.Combine(Application.persistentDataPath, FileName); }
		}

		void Awake()
		{
			if(instance == null)
				instance = this;
			else if(instance != this)
				Destroy(this);
		}

		void OnApplicationQuit()
		{
			using(var stream = File.Create(FilePath))
				new XmlSerializer(typeof(GarageConfig)).Serialize(stream, Config);
		}

		static GarageConfig Load()
		{
			if(!File.Exists(FilePath))
				return new GarageConfig();
			using(var stream = File.OpenRead(FilePath))
				return (GarageConfig)new XmlSerializer(typeof(GarageConfig)).Deserialize(stream);
		}
	}
}
