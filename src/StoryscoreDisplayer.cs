/*
 * Runs the score screen reveal as a per-frame state machine that Start arms and Update advances.
 * Sequence 0 finds the StoryHandler, writes the displayed total score into the assigner's label
 * and starts a fade-in. Sequence 1 walks fadeInQueue, playing each item's fade-in clip once
 * sequenceTimer reaches its fadeInWaitTime entry. The new-record item is skipped when no new
 * scenario record was set, and each sound plays at most once.
 */
using UnityEngine;

public class StoryscoreDisplayer : MonoBehaviour
{
    public StoryscoreAssigner assigner;
    private StoryHandler storyHandler;
    /// <summary>
    /// UpdateSequence does nothing while this is false; only StartAnimation sets it.
    /// </summary>
    private bool isAnimating = false;
    /// <summary>
    /// 0 is setup and 1 is the fade-in queue; once the queue ends the value becomes 2, matches no
    /// case, and the screen stays idle.
    /// </summary>
    private int currentSequence = 0;
    /// <summary>
    /// Shared index into fadeInQueue and fadeInWaitTime.
    /// </summary>
    private int currentDisplayItem = 0;
    /// <summary>
    /// Restarted on every item and sequence step; sequence 1 compares its GetTotalTime with the
    /// current item's wait time.
    /// </summary>
    private Timer sequenceTimer = new Timer();
    private bool jinglePlayed = false;
    private bool plingPlayed = false;

    [System.Serializable]
    public enum DisplayItem {panel, congratulation, additionalText, score, newRecord, backToMainmenu}; // hardcoded list, otherwise bunch of arrays needed with string keys and switch case for all game objects and animations
    /// <summary>
    /// Queue order is reveal order; a fresh array holds panel, the enum's zero value, in every slot
    /// until set in the inspector.
    /// </summary>
    public DisplayItem[] fadeInQueue = new DisplayItem[System.Enum.GetNames(typeof(DisplayItem)).Length];
    /// <summary>
    /// Read with the same index as fadeInQueue, so it needs at least as many entries.
    /// </summary>
    public float[] fadeInWaitTime = new float[System.Enum.GetNames(typeof(DisplayItem)).Length];

    void Start()
    {
        StartAnimation();
        jinglePlayed = false;
        plingPlayed = false;
    }

    void Update()
    {
        UpdateSequence();
    }

    public void StartAnimation()
    {
        isAnimating = true;
        currentSequence = 0;
    }

    /// <summary>
    /// Loads the "Mainmenu" scene directly only when no StoryHandler exists.
    /// </summary>
    public void OnBackToMainmenuButtonClick()
    {
        StoryHandler _storyHandler = (FindObjectOfType(typeof(StoryHandler)) as StoryHandler);

        if (_storyHandler != null)
        {
            _storyHandler.GoBackToMainmenu();
        }
        else
        {
            Application.LoadLevel("Mainmenu");
        }
    }

    private void UpdateSequence()
    {
        if (isAnimating == false) // sequence is only active if isAnimating is true
            return;

        switch (currentSequence)
        {
            case 0:
                {
                    // Kept for sequence 1; when null, the new-record item is treated like any
                    // other item and no pling plays.
                    storyHandler = (FindObjectOfType(typeof(StoryHandler)) as StoryHandler);

                    if (storyHandler != null)
                    {
                        assigner.scoreLabel.text = storyHandler.storyState.GetScoreAsDisplayed(storyHandler.storyState.GetTotalscore());
                        storyHandler.ingameFader.StartFading(IngameFader.FadeDirection.fadeIn, true);
                    }
                    else
                    {
                        assigner.scoreLabel.text = "StoryHandler not found.";
                    }

                    // Moves to sequence 1 in the same frame, with the timer restarted and the
                    // index at 0.
                    GoToNextSequence();
                    break;
                }
            case 1:
                {
                    // Without a new record the item is skipped at once, without waiting; with one,
                    // the pling plays on the first frame it is current, before its wait time
                    // passes.
                    if (fadeInQueue[currentDisplayItem] == DisplayItem.newRecord && storyHandler != null)
                    {
                        if (storyHandler.HasDoneANewScenarioRecord == false)
                        {
                            GoToNextDisplayItem();
                            break;
                        }
                        else
                        {
                            if (plingPlayed == false)
                            {
                                SoundsCollection.PlaySoundFxStatic(SoundsCollection.SoundType.NewRecord);
                                plingPlayed = true;
                            }
                        }
                    }

                    // The jingle starts when the button becomes current, not when its animation
                    // plays.
                    if (fadeInQueue[currentDisplayItem] == DisplayItem.backToMainmenu && jinglePlayed == false)
                    {
                        SoundsCollection.PlaySoundFxStatic(SoundsCollection.SoundType.FinalJingle);
                        jinglePlayed = true;
                    }

                    // With a wait of 0.5, the item appears on the first frame the timer reaches
                    // 0.5; a wait of 0 shows it on the frame it becomes current.
                    if (sequenceTimer.GetTotalTime() >= fadeInWaitTime[currentDisplayItem])
                    {
                        GameObject currentDisplayItemGameObject = GetGameObjectByDisplayItemKind(fadeInQueue[currentDisplayItem]);
                        string animationClipName = GetAniNameByDisplayItemKind(fadeInQueue[currentDisplayItem]);

                        Animation ani = Global.FindAnimationByClipNameInChilds(currentDisplayItemGameObject, animationClipName, true); // recursive search also in the inactive childs

                        // A missing animation is skipped silently, but the queue still advances.
                        if (ani != null)
                        { 
                            ani.Play(animationClipName);
                        }

                        GoToNextDisplayItem();
                    }
                    break;
                }
        }
    }

    private void GoToNextDisplayItem()
    {
        currentDisplayItem++;
        sequenceTimer.Restart();

        // After the last item this sets currentSequence to 2, ending the reveal.
        if (currentDisplayItem >= fadeInQueue.Length) // is array end reached? if true, everything is done
        {
            GoToNextSequence();
        }
    }

    private void GoToNextSequence()
    {
        sequenceTimer.Restart();
        currentSequence++;
        currentDisplayItem = 0;
    }

    private GameObject GetGameObjectByDisplayItemKind(DisplayItem kind)
    {
        // A null assigner or an unmatched kind yields null, which reaches the animation search
        // unchanged.
        if (assigner == null)
            return null;

        switch (kind)
        {
            case DisplayItem.panel:                 return assigner.displayItems.panel;
            case DisplayItem.congratulation:        return assigner.displayItems.congratulations;
            case DisplayItem.additionalText:        return assigner.displayItems.additionalText;
            case DisplayItem.score:                 return assigner.displayItems.scoreMain;
            case DisplayItem.newRecord:             return assigner.displayItems.newRecord;
            case DisplayItem.backToMainmenu:        return assigner.displayItems.backToMainMenuButton;
        }

        return null;
    }

    private string GetAniNameByDisplayItemKind(DisplayItem kind)
    {
        if (assigner == null)
            return string.Empty;

        switch (kind)
        {
            case DisplayItem.panel:                 return assigner.aniNames.panelFadeIn;
            case DisplayItem.congratulation:        return assigner.aniNames.congratulationsFadeIn;
            case DisplayItem.additionalText:        return assigner.aniNames.additionalTextFadeIn;
            case DisplayItem.score:                 return assigner.aniNames.scoreMainFadeIn;
            case DisplayItem.newRecord:             return assigner.aniNames.newRecordFadeIn;
            case DisplayItem.backToMainmenu:        return assigner.aniNames.backToMainMenuButtonFadeIn;
        }

        return string.Empty;
    }
}
