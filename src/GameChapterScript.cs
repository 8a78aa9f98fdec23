/*
 * Serializable holder pairing a chapter name with script and localization assets.
 */
using System;
using UnityEngine;

[Serializable]
public class GameChapterScript {

    public string chapterName;
    public TextAsset script;
    public TextAsset[] localization;

}
