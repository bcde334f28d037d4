/*
 * Models the content metadata document, which lists asset bundles and the assets inside each, and
 * moves it between XML text, the saved metadata.xml file and objects. MetaData parses the
 * AssetBundle root into a version, a platform and a list of MetaDataAssetBundle. Each
 * MetaDataAssetBundle parses its Asset entries into MetaDataAsset. Static helpers load the saved
 * file with fallbacks and save server text back to it through Encryption. Others compare a server
 * version with the cached one, and check the client version against the content's minimum, keeping
 * that minimum in a static property.
 */
using System.Collections.Generic;
using System.IO;
using System.Xml.Linq;
using ObjectPersistence;
using UnityEngine;

namespace ContentManagementSystem
{
    //This class is a representation of some of the information in the metadata xml file
    public class MetaDataAsset
    {
        /// <summary>
        /// Each child element must exist and parse, or the NullReferenceException or
        /// FormatException escapes to the caller; uuid must be in a Guid format and version an int.
        /// </summary>
        public MetaDataAsset(XElement assetElement)
        {
            FileName = assetElement.Element("name").Value;
            UUID = new System.Guid(assetElement.Element("uuid").Value);
            Version = int.Parse(assetElement.Element("version").Value);
            CRC32 = assetElement.Element("crc").Value;
        }

        public string FileName { get; set; }

        public System.Guid UUID { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// Kept as the raw text of the crc element, while the bundle's CRC32 is parsed to uint.
        /// </summary>
        public string CRC32 { get; set; }
    }

    public class MetaDataAssetBundle
    {
        public MetaDataAssetBundle()
        {
        }

        public MetaDataAssetBundle(XElement bundleElement)
        {
            UUID = new System.Guid(bundleElement.Element("uuid").Value);
            Name = bundleElement.Element("name").Value;
            // Enum.Parse matches member names case-sensitively and also accepts numeric text,
            // throwing ArgumentException for anything else.
            LOD = (eLod)System.Enum.Parse(typeof(eLod), bundleElement.Element("lod").Value);
            Type = (eType)System.Enum.Parse(typeof(eType), bundleElement.Element("type").Value);
            Version = int.Parse(bundleElement.Element("version").Value);
            Compressed = bool.Parse(bundleElement.Element("compressed").Value);
            // numAssets only sets the starting capacity; the list ends up with one entry per Asset
            // element, whatever numAssets says.
            Assets = new List<MetaDataAsset>(int.Parse(bundleElement.Element("numAssets").Value));
            CRC32 = uint.Parse(bundleElement.Element("crc").Value);

            foreach (XElement assetElement in bundleElement.Element("assets").Elements("Asset"))
            {
                Assets.Add(new MetaDataAsset(assetElement));
            }
        }

        public enum eLod
        {
            NONE = 0,
            LOW = 1,
            MED = 2,
            HIGH = 3
        }

        public enum eType
        {
            NONE = 0,
            XML = 1,       // xml like players, equipment, consumables, etc
            PLYR = 2,      // player textures
            PLYRUI = 3,    // profile ui textures
            INV_CLEATS = 4,
            INV_BATS = 5,
            INV_GLOVES = 6,
            ATLAS = 7,       // Atlases
            ADBOARDS = 8,    // Atlases
            YEARS = 9,
            MIX = 10,
            DAT = 11,
            /// <summary>
            /// STADIUM and SCN both have the value 12, so after parsing either name Type compares
            /// equal to both.
            /// </summary>
            STADIUM=12,
            SCN = 12
        }

        public System.Guid UUID { get; set; }
        public string Name { get; set; }
        public eLod LOD { get; set; }
        public eType Type { get; set; }
        public int Version { get; set; }
        public bool Compressed { get; set; }
        public uint CRC32 { get; set; }

        // Stored data
        public List<MetaDataAsset> Assets;
        /// <summary>
        /// No constructor here assigns it, so it starts false.
        /// </summary>
        public bool serverHasNewerVersion;
    }

    // This class is a representation of the metadata xml file
    public class MetaData
    {
        static public int MinimumClientVersion { get; set; }
        public enum ePlatform
        {
            NONE = 0,
            IOS = 1,
            GOOGLE = 2
        }

        /// <summary>
        /// Tries three ways in turn, each on the same metadata.xml path: decrypt with the current
        /// Encryption mode, then switch to Fixed mode and decrypt again, then LoadFromLocalAssets.
        /// Any exception, including one from Parse, moves on to the next way. The result is not
        /// null, because the last fallback returns an empty MetaData.
        /// </summary>
        public static MetaData LoadFromDisk()
        {
            string path = CMS.GetDataPath("/metadata.xml");
            path = CMS.GetDataPath("metadata.xml");
            CMS.DebugPrint("MetaData LoadFromDisk called, attempting to load from: " + path);
            MetaData result = null;

            try
            {
                XDocument xdoc = Encryption.DecryptAndLoadXDocument(path);
                result = new MetaData(xdoc);
                CMS.DebugPrint("Loaded CMS metadata.xml from: " + path);
            }
            catch
            {
                CMS.DebugPrint("Failed to load CMS from: " + path + ", attemping to load using FIXED encryption");
                //CMS failed to load with the Dynamic Encryption Method.
                //Attempt to load it using FIXED encryption
                try
                {
                    // Nothing in this method restores the previous mode after this call.
                    Encryption.SetEncryptionMode(Encryption.eEncryptionMode.Fixed);

                    XDocument xdoc = Encryption.DecryptAndLoadXDocument(path);
                    result = new MetaData(xdoc);
                    CMS.DebugPrint("Loaded CMS metadata.xml from: " + path + " using FIXED encryption");
                }
                catch
                {
                    CMS.DebugPrint("Failed to load CMS from: " + path + " using FIXED encryption");
                    result = LoadFromLocalAssets();
                }
            }

            return result;
        }

        public static MetaData LoadFromLocalAssets()
        {
            string path = CMS.GetDataPath("metadata.xml");
            MetaData result = null;
            path = CMS.GetDataPath("metadata.xml");
            CMS.DebugPrint("MetaData LoadFromLocalAssets called, attempting to load from: " + path);

            try
            {
                // Reads the same path through Encryption.LoadXDocument instead of the decrypting
                // call; on failure an empty MetaData with Version -1, Platform NONE and no bundles
                // is returned.
                XDocument xdoc = Encryption.LoadXDocument(path);
                result = new MetaData(xdoc);
                CMS.DebugPrint("Loaded CMS metadata.xml from: " + path);
            }
            catch
            {
                CMS.DebugPrint("Failed to load LOCAL CMS from: " + path);
                result = new MetaData();
            }

            return result;
        }


        
        /// <summary>
        /// Writes to the same metadata.xml path that LoadFromDisk reads, so a document saved here
        /// is what the next load picks up.
        /// </summary>
        public static void SaveMeta(XDocument xdoc)
        {
            Debug.Log("[*] saving meta");
            string filename = "/metadata.xml";
            filename = "metadata.xml";


            string dataPath = CMS.GetDataPath(filename);

            Encryption.EncryptAndSaveXDocument(xdoc, dataPath);
        }

        public static void SaveMeta(string wwwText)
        {
            StringReader strReader = new StringReader(wwwText);
            XDocument xdoc = XDocument.Parse(strReader.ReadToEnd());
            SaveMeta(xdoc);
        }

        //Constuct MetaData object using a previously verified XML Document
        public MetaData(XDocument xdoc)
        {
            Parse(xdoc);
        }

        //Construct new MetaData object
        public MetaData()
        {
            // Version -1 sits below any non-negative server version, so CheckCMSNeedsUpdateParse
            // reports an update against this default.
            Version = -1;
            Platform = ePlatform.NONE;
            AssetBundles = new List<MetaDataAssetBundle>();
        }

        //Contruct MetaData object from raw data
        public MetaData(string wwwText)
        {
            StringReader strReader = new StringReader(wwwText);
            XDocument xdoc = XDocument.Parse(strReader.ReadToEnd());
            Parse(xdoc);
        }

        //copy construct to create a blank metadata that shares some of the data with another MetaData
        public MetaData(MetaData metaData)
        {
            Version = metaData.Version;
            Platform = metaData.Platform;
            AssetBundles = new List<MetaDataAssetBundle>();
        }

        /// <summary>
        /// Moves the first XML bundle found from index 1 onward into slot 0, swapping the old first
        /// entry into its place; the other entries keep their order. Nothing moves if no XML bundle
        /// is found there. Example: [ATLAS, PLYR, XML] becomes [XML, PLYR, ATLAS].
        /// </summary>
        public void Sort()
        {
            for (int i = 1; i < AssetBundles.Count; ++i)
            {
                if (AssetBundles[i].Type == MetaDataAssetBundle.eType.XML)
                {
                    //swap xml with the first asset in the list
                    MetaDataAssetBundle tmp = AssetBundles[0];
                    AssetBundles[0] = AssetBundles[i];
                    AssetBundles[i] = tmp;
                    break;
                }
            }
        }

        //Check if the given server MetaData text is newer than the cached MetaData
        public static bool CheckCMSNeedsUpdateParse(string metaText)
        {
            if (metaText.Length == 0)
            {
                //no data cant need an update
                return false;
            }

            StringReader strReader = new StringReader(metaText);
            XElement versionElem = null;
            try
            {
                XDocument xdoc = XDocument.Parse(strReader.ReadToEnd());
                XElement assetBundleElem = xdoc.Element("AssetBundle");
                versionElem = assetBundleElem.Element("version");
            }
            catch (System.Exception e)
            {
                CMS.DebugPrint("unable to xml: " + e);
                return false;
            }

            // LoadFromDisk falls back to an empty MetaData with Version -1, so without a readable
            // cache any server version of 0 or more counts as newer. Example: server 12, cached 11
            // gives true; server 11, cached 11 gives false.
            MetaData cachedMeta = MetaData.LoadFromDisk();
            int serverMetaVersion = int.Parse(versionElem.Value);

            int cachedMetaVersion = cachedMeta.Version;
            CMS.DebugPrint("cachedMetaVersion: " + cachedMetaVersion + ", serverMetaVersion: " + serverMetaVersion);
            bool needsUpdate = (serverMetaVersion > cachedMetaVersion);
            if (needsUpdate)return true;

            return false;
        }

        /// <summary>
        /// Parses the server text, stores its minimum client version in MinimumClientVersion, then
        /// encodes User.CURRENT_VERSION the same way and returns whether it is at least that
        /// minimum. Both become major*100000000 + minor*1000000 + build, so 1.2.345 gives 100000000
        /// + 2000000 + 345 = 102000345.
        /// </summary>
        public static bool CheckMinVersion(string wwwText)
        {
            StringReader strReader = new StringReader(wwwText);
            XDocument xdoc = XDocument.Parse(strReader.ReadToEnd());
            XElement assetBundleElem = xdoc.Element("AssetBundle");
            XElement minclientversion = assetBundleElem.Element("minimumClientVersion");
            if (minclientversion == null) //no required version info for the content (this should never happen)
            {
                MinimumClientVersion = 0; //all clients can play this range of content
            }
            else
            {
                string[] current = minclientversion.Value.Split(new char[] { '.' }); //breakdown the version info (expect x.y.z, reject anything else)
                // Fewer than three parts, such as "1.2", is treated like a missing minimum; parts
                // beyond the third are ignored.
                if (current.Length < 3)
                {
                    MinimumClientVersion = 0; //all clients can play this range of content
                } else
                {
                    int major = int.Parse(current[0]);
                    int minor = int.Parse(current[1]);
                    string bfix = current[2].PadLeft(6, '0');
                    int build = int.Parse(bfix);
                    MinimumClientVersion = (major * 100000000) + (minor * 1000000) + build;
                }
            }

            //now check our client version (expects x.y.z)
            string[] v = User.CURRENT_VERSION.Split(new char[] { '.' });
            int major2 = int.Parse(v[0]);
            int minor2 = int.Parse(v[1]);
            string bfix2 = v[2].PadLeft(6, '0');
            int build2 = int.Parse(bfix2);
            int ourversion = (major2 * 100000000) + (minor2 * 1000000) + build2;

            bool ourclientcancontinue = ourversion >= MinimumClientVersion;

            if (!ourclientcancontinue)
            {
                Debug.Log(string.Format("Can't download latest assets. Our version: {0}. Minimum supported version: {1}.", ourversion, MinimumClientVersion));
            }

            return ourclientcancontinue;
        }

        //This parses a XDocument and populates the object structure
        private void Parse(XDocument doc)
        {
            // Any missing element or unparsable value throws out of the constructor, and
            // LoadFromDisk and LoadFromLocalAssets catch it. The platform element is looked up as
            // platForm, and XML names are case-sensitive. numBundles only sets the list's starting
            // capacity.
            XElement assetBundleElem = doc.Element("AssetBundle");
            Version = int.Parse(assetBundleElem.Element("version").Value);
            Platform = (ePlatform)System.Enum.Parse(typeof(ePlatform), assetBundleElem.Element("platForm").Value);

            AssetBundles = new List<MetaDataAssetBundle>(int.Parse(assetBundleElem.Element("numBundles").Value));
            foreach (XElement bundleElement in assetBundleElem.Element("Bundles").Elements("Bundle"))
            {
                AssetBundles.Add(new MetaDataAssetBundle(bundleElement));
            }
        }

        public int Version { get; set; }

        public ePlatform Platform { get; set; }

        public List<MetaDataAssetBundle> AssetBundles;
    }
}
