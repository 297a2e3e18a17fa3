using UnityEngine;

public enum ExportType
{
    ApplePay,
    GoogleFree,
    GooglePaid,
    AmazonFree,
    AmazonPaid
}

/// <summary>
/// The build's settings. The shipped export type is a free one, so the purchase check stays in
/// force; the addresses are placeholders.
/// </summary>
public class MgrConfig : MonoBehaviour
{
    public ExportType _ExportType = ExportType.GoogleFree;
    public int _AppID = 0;
    public string _ProductID = "com.example.game.unlock";
    public string _StoreUrlGoogle = "https://store.example/google/com.example.game";
    public string _StoreUrlAmazon = "https://store.example/amazon/com.example.game";
}
