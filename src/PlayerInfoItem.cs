using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the coin total and follows every change of it while the item lives.
/// </summary>
public class PlayerInfoItem : MonoBehaviour
{
    public Text Label_Coin;

    private void Awake()
    {
        Label_Coin.text = string.Empty + GameData.GetCoin();
        GameData.OnCoinUpdate += OnCoinUpdate;
    }

    private void OnDestroy()
    {
        GameData.OnCoinUpdate -= OnCoinUpdate;
    }

    private void OnCoinUpdate(int total, Vector3? startPos)
    {
        // The listener gets the new total, not the change.
        Label_Coin.text = string.Empty + total;
    }
}
