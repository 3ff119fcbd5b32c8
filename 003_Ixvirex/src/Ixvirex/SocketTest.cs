/*
 * A test panel drawn with IMGUI that plays a victory animation and three star animations. Play
 * starts the victory animation's play section and the play section of each star whose toggle is
 * on; Stop stops everything. When the victory play section ends, it switches to the repeat
 * section, and a star pauses when any section whose name starts with play ends. Listeners added in
 * Awake are removed in OnDestroy.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Ixvirex
{
public class SocketTest : MonoBehaviour
{
    [SerializeField]
    UltraAnim           m_Anim1;


    [SerializeField]
    UltraAnim[]         m_StarAnims;
    /// <summary>
    /// The play loop runs over all three toggles and indexes m_StarAnims with the same index, so
    /// the array needs at least three entries.
    /// </summary>
    bool[]				toggles		                = new bool[3];	

    void Awake()
    {
        m_Anim1.OnEnd.AddListener(VictoryAnim_SectionEnd);

        for (int i = 0; i < m_StarAnims.Length; i++)
        {
            m_StarAnims[i].OnEnd.AddListener(StarAnim_SectionEnd);
        }
    }

    void OnDestroy()
    {
        m_Anim1.OnEnd.RemoveListener(VictoryAnim_SectionEnd);

        for (int i = 0; i < m_StarAnims.Length; i++)
        {
            m_StarAnims[i].OnEnd.RemoveListener(StarAnim_SectionEnd);
        }
    }

    void VictoryAnim_SectionEnd(UltraAnim anim, string section)
    {
        if(string.Equals(section, "play"))
        {
            anim.PlaySection("repeat", -1);
        }
    }

    void StarAnim_SectionEnd(UltraAnim anim, string section)
    {
        // StartsWith matches any name beginning with play, for example both "play" and "play2".
        if(section.StartsWith("play"))
        {
            anim.Pause();
        }
    }

    void OnGUI()
    {
		GUILayout.BeginVertical();
		{
			GUILayout.BeginHorizontal();
			for( int i = 0; i < 3; ++i)
			{
				toggles[i] = GUILayout.Toggle(toggles[i], string.Format("star{0}", i));
			}		
			GUILayout.EndHorizontal();
        
            if(GUILayout.Button("play"))
            {
                m_Anim1.PlaySection("play");

                for (int i = 0; i < toggles.Length; i++)
                {
                    if(toggles[i])   
                        m_StarAnims[i].PlaySection("play");
                }
            }

            if(GUILayout.Button("Stop"))
            {
                m_Anim1.Stop();

                for (int i = 0; i < m_StarAnims.Length; i++)
                {
                    m_StarAnims[i].Stop();
                }
            }
		}
		GUILayout.EndVertical();

    }
}
}
