using UnityEngine;

public class LevelGuidMT : MonoBehaviour
{
    void Start()
    {
        // The guide runs once per install. The flag is set on the first Start that finds a
        // PlugUnitBase, before DoGuide ever runs.
        if (PlayerPrefs.GetInt("_NewGuide_", 0) == 1)
            return;

        var plugUnit = this.GetComponentInParent<PlugUnitBase>();
        if (plugUnit == null)
            return;

        MagicTavernHelper.Track("newGuide",0);

        plugUnit.OnUnlockMove += DoGuide;

        PlayerPrefs.SetInt("_NewGuide_", 1);
        PlayerPrefs.Save();
    }

    void DoGuide()
    {
        MagicTavernHelper.Track("newGuide", 1);
    }
}
