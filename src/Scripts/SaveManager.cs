/*
 * Keeps five player settings in fields and mirrors each one to PlayerPrefs. Awake loads the stored
 * values, falling back to the field's current value when a key is missing, and each Save method
 * updates the field and writes the same key. Instance points at the last SaveManager to run Awake.
 */
using UnityEngine;

public class SaveManager : MonoBehaviour
{
    public static SaveManager Instance { get; private set; }
    [Header("玩家皮肤1-10")]
    public int playerSkin = 1;
    [Header("玩家等级")]
	public int playerLevel = 1;
    [Header("玩家名字")]
	public string playerName = string.Empty;
    [Header("禁用震动")]
    public bool disableShake = false;
    [Header("场景索引")]
    public int scenesIndex = 0;

    private void Awake()
    {
        Instance = this;

        // This key string must match the one in SavePlayerSkin exactly, or a saved skin would not
        // load back.
        playerSkin = PlayerPrefs.GetInt("palyerCarSkin", playerSkin);
        playerLevel = PlayerPrefs.GetInt("playerCarLevel", playerLevel);
        playerName = PlayerPrefs.GetString("playerName", playerName);
        // Stored as an int because PlayerPrefs has no bool type; only 1 reads back as true, so any
        // other stored number means false.
        disableShake = PlayerPrefs.GetInt("disableShake", disableShake ? 1 : 0) == 1;
        scenesIndex = PlayerPrefs.GetInt("scenesIndex", scenesIndex);
    }

    public void SavePlayerSkin(int value)
    {
        playerSkin = value;

        PlayerPrefs.SetInt("palyerCarSkin", playerSkin);
    }

    public void SavePlayerLevel(int value)
    {
        playerLevel = value;

        PlayerPrefs.SetInt("playerCarLevel", playerLevel);
    }

    public void SavePlayerName(string value)
    {
        playerName = value;

        PlayerPrefs.SetString("playerName", playerName);
    }

    public void SaveShake(bool value)
    {
        disableShake = value;

        PlayerPrefs.SetInt("disableShake", disableShake ? 1 : 0);
    }

    public void SaveScenesIndex(int value)
    {
        scenesIndex = value;

        PlayerPrefs.SetInt("scenesIndex", scenesIndex);
    }
}
