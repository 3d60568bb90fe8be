// Stands in for TextMeshPro of the Unity engine: it holds the text with its rich text tags; no
// mesh is built.
using UnityEngine;

namespace TMPro
{
    public class TMP_Text : Component
    {
        public string text = "";

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
        }
    }
}
