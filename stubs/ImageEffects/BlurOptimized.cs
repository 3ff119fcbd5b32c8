// Stand-in for Unity Standard Assets' BlurOptimized image effect
// (UnityStandardAssets.ImageEffects). Plain: it holds its settings; nothing is rendered.
using UnityEngine;

namespace UnityStandardAssets.ImageEffects
{
    public class BlurOptimized : MonoBehaviour
    {
        public float blurSize = 1f;
        public Shader blurShader;
    }
}
