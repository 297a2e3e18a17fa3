/*
 * Data shapes that AdButton fills from the ad config JSON with LitJson. AdMessage holds the mode
 * (Type 0 uses the per-store ID lists, other values the random mode), panel colour, random limit
 * and entries. AdItemMessage holds one app's store addresses and texture names.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class AdMessage
{
    public int Type;
    public UnityEngine.Color32 BGColor;
    public int MaxNum;
    public List<int> GoogleList;
    public List<int> AppleList;
    public List<int> AmazonList;
    public List<AdItemMessage> ADItemMessages;
}

[Serializable]
public class AdItemMessage
{
    public int AppID;
    public string Name;
    public int SortID;
    public bool RandomAd;
    public string IcoName;
    public string AppleAdd;
    public string GoogleAdd;
    public string AmazonAdd;
    public string TitleButtonTexNameEn;
    public string TitleButtonTexNameCn;
    public string BigAdTexNameEn;
    public string BigAdTexNameCn;
    public int BigAdTexHeightEn;
    public int BigAdTexHeightCn;
}
