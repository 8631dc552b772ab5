using Algorithms;
using System.Xml.Serialization;
using UnityEngine;

namespace PGP
{
    public class PGPTemplateGenerator : MonoBehaviour
    {
        // Only tracks the templates, but stores them in the custom content directory
        public PGPSerializer serializer;
        public string saveFileName = string.Empty;
        public string loadFileName = string.Empty;
        public PGPTemplate template = new PGPTemplate();


        // Start is called before the first frame update
        void Start()
        {
            // Replaces any template set in the Inspector with an empty one whose struct members
            // hold default values.
            serializer = new PGPSerializer();
            template = new PGPTemplate();
        }

        /// <summary>
        /// The null check catches a Load that found no file.
        /// </summary>
        public void rollTemplate()
        {
            if(template != null)
                template.setAllRanges();
            else
                Logger.Log("(PGP Template) Could not roll template because it does not exist in the directory.");
        }

        // Update is called once per frame
        void Update()
        {

        }

        public void Save()
        {
            serializer = new PGPSerializer();
            // An empty name skips saving without any log message.
            if (saveFileName != string.Empty)
            {
                serializer.SaveNew(saveFileName, template);
            }
        }

        /// <summary>
        /// If the file is missing, template becomes null, and a later Save would then pass null to
        /// the serializer.
        /// </summary>
        public void Load()
        {
            serializer = new PGPSerializer();
            if (loadFileName != string.Empty)
            {
                template = serializer.Load(loadFileName);
            }
        }
    }

}
