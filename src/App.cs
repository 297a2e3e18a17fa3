using UnityEngine;

/// <summary>
/// The start: sits in the first scene, keeps its object across level loads and adds the managers
/// to it once; a second App, when the first scene is loaded again, goes away.
/// </summary>
public class App : MonoBehaviour
{
    public static MgrAudio MgrAudio;
    public static MgrTool MgrTool;
    public static MgrUnlock MgrUnlock;
    public static MgrPrefab MgrPrefab;
    public static MgrLevel MgrLevel;
    public static MgrConfig MgrConfig;
    // 当前场景管理器, set by the scene's own MgrScene.
    public static MgrScene MgrScene;

    private static App m_Instance;

    void Awake()
    {
        if (m_Instance != null)
        {
            Destroy(gameObject);
            return;
        }
        m_Instance = this;
        DontDestroyOnLoad(gameObject);

        MgrConfig = gameObject.AddComponent<MgrConfig>();
        MgrAudio = gameObject.AddComponent<MgrAudio>();
        MgrTool = gameObject.AddComponent<MgrTool>();
        MgrLevel = gameObject.AddComponent<MgrLevel>();
        MgrPrefab = gameObject.AddComponent<MgrPrefab>();
        MgrUnlock = gameObject.AddComponent<MgrUnlock>();
    }
}
