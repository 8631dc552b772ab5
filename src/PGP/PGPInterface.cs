using UnityEngine;

namespace PGP
{
    /// <summary>
    /// A C# script for the procedural terrain generation algorithm.
    /// </summary>
    public class PGPInterface : MonoBehaviour
    {
        [SerializeField] public ProcGenPlus procGen = new ProcGenPlus();

        [SerializeField] private CanvasGroup templateWindow; // For the template editing files
        [SerializeField] private CanvasGroup loadWindow;

        // Use this for initialization
        void Start()
        {

        }

        // Update is called once per frame
        void Update()
        {
            if (Input.GetKeyDown(KeyCode.B))
            {
                passData();
            }
        }

        /// <summary>
        /// Alpha above 0.5 counts as shown. Hiding also turns off interaction and raycast blocking
        /// so the invisible panel does not catch clicks.
        /// </summary>
        public void toggleMenu()
        {
            if (templateWindow.alpha > 0.5f)
            {
                templateWindow.alpha = 0;
                templateWindow.interactable = false;
                templateWindow.blocksRaycasts = false;
            }
            else
            {
                templateWindow.alpha = 1;
                templateWindow.interactable = true;
                templateWindow.blocksRaycasts = true;
            }
        }

        private void passData()
        {

        }
    }
}
