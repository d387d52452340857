/*
 * Holds the application's settings as one process-wide object that round-trips through an XML
 * file. Load fills the static Instance from the file. If reading fails in any way, it falls back
 * to a fresh object reset by Default. Save writes an instance back in the same format. The account
 * and game-site sections are nested types whose attributes and lists shape the XML layout.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace GarriTro.Config
{
    /// <summary>
    /// this class designed to singleton object.
    /// </summary>
    public class AppConfig
    {
        [XmlIgnore]
        public const string DefaultFileName = "config.xml";

        /// <summary>
        /// XmlSerializer builds the object through the parameterless constructor, so these sections
        /// exist even when the file lacks their elements.
        /// </summary>
        public AppAccount AppAccount = new AppAccount();
        public GameSite GameSite = new GameSite();
        public MainConfig MainConfig = new MainConfig();

        [XmlIgnore]
        public static AppConfig? Instance { get; private set; }

        /// <summary>
        /// An empty path means DefaultFileName, resolved against the current working directory. Any
        /// exception, such as a missing file or malformed XML, gives Instance a defaulted object
        /// instead of propagating.
        /// </summary>
        public static void Load(string filePath = "")
        {
            if (filePath == string.Empty)
                filePath = DefaultFileName;

            try
            {
                var serializer = new XmlSerializer(typeof(AppConfig));
                using (var fs = new FileStream(filePath, FileMode.Open))
                {
                    Instance = (AppConfig?)serializer.Deserialize(fs);
                }
            }
            catch (Exception)
            {
                Instance = new AppConfig();
                Instance.Default();
                return;
            }
        }

        public void Default()
        {
            this.AppAccount?.Default();
            this.GameSite?.Default();
            this.MainConfig?.Default();
        }

        public void Save(string filePath = "")
        {
            if (filePath == string.Empty)
                filePath = DefaultFileName;

            var serializer = new XmlSerializer(typeof(AppConfig));
            // FileMode.Create overwrites an existing file, so the whole file is replaced by this
            // object's current state.
            using (var fs = new FileStream(filePath, FileMode.Create))
            {
                serializer.Serialize(fs, this);
            }
        }
    }


    [Serializable]
    [XmlType("App")]
    public class AppAccount
    {
        private string? _id;
        private string? _password;
        private bool _infoSave;

        /// <summary>
        /// InfoSave keeps its value; only the text fields are cleared.
        /// </summary>
        public void Default()
        {
            Id = "";
            Password = "";
        }

        [XmlAttribute("id")]
        public string? Id { get => _id; set => _id = value; }

        [XmlAttribute("password")]
        public string? Password { get => _password; set => _password = value; }

        [XmlAttribute("save")]
        public bool InfoSave { get => _infoSave; set => _infoSave = value; }
    }

    [Serializable]
    [XmlType("GameSite")]
    public class GameSite
    {
        private string? _url;
        private List<string>? _urls;

        public void Default()
        {
            Url = "";
            RecentUrls = new List<string>();
        }

        [XmlAttribute("url")]
        public string? Url { get => _url; set => _url = value; }

        /// <summary>
        /// The list is written as a Recents element with one Url child per entry.
        /// </summary>
        [XmlArray("Recents")]
        [XmlArrayItem(ElementName = "Url")]
        public List<string>? RecentUrls { get => _urls; set => _urls = value; }
    }
}
