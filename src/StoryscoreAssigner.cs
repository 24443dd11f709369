/*
 * Holds the inspector-set references for the story score screen: the label that receives the total
 * score, the six objects that fade in, and one animation clip name per object, which
 * StoryscoreDisplayer looks up by display item kind.
 */
using UnityEngine;

public class StoryscoreAssigner : MonoBehaviour
{
    public UILabel scoreLabel;

    [System.Serializable]
    public class DisplayItems
    {
        public GameObject panel;
        public GameObject congratulations;
        public GameObject additionalText;
        public GameObject scoreMain;
        public GameObject newRecord;
        public GameObject backToMainMenuButton;
    }

    public DisplayItems displayItems = new DisplayItems();

    [System.Serializable]
    public class AnimationNames
    {
        public string panelFadeIn;
        public string congratulationsFadeIn;
        public string additionalTextFadeIn;
        public string scoreMainFadeIn;
        public string newRecordFadeIn;
        public string backToMainMenuButtonFadeIn;
    }

    public AnimationNames aniNames = new AnimationNames();
}
