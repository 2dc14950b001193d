/*
 * Shows the skullybucks panel once BoardController raises OnCreateDice. Its Animator runs only
 * between RollNumberAnimationWorker's roll-started and roll-completed events. Handlers are added
 * in Start and removed in OnDestroy.
 */
using UnityEngine;

public class PlaySceneUIView : MonoBehaviour
{

    #region PUBLIC_VARIABLES

    public GameObject skullybucksPanel;
    public GameObject skullybucksIcon;

    #endregion

    #region CUSTOM_METHODS

    // Start is called before the first frame update
    void Start()
    {
        BoardController.OnCreateDice += ShowMelsavoBucks;

        RollNumberAnimationWorker.OnRollAnimationCompleted += StopMelsavoCoinsAnimation;
        RollNumberAnimationWorker.OnRollAnimationStarted += StartMelsavoCoinsAnimation;
    }

    void OnDestroy()
    {
        BoardController.OnCreateDice -= ShowMelsavoBucks;

        RollNumberAnimationWorker.OnRollAnimationCompleted -= StopMelsavoCoinsAnimation;
        RollNumberAnimationWorker.OnRollAnimationStarted -= StartMelsavoCoinsAnimation;
    }

    // Update is called once per frame
    void Update()
    {

    }

    void ShowMelsavoBucks()
    {
        skullybucksPanel.SetActive(true);
    }

    void StartMelsavoCoinsAnimation()
    {
        // Enabling the Animator resumes its animation, and disabling it freezes the panel in
        // whatever pose it is in at that moment.
        skullybucksPanel.GetComponent<Animator>().enabled = true;
    }

    void StopMelsavoCoinsAnimation()
    {
        // Because the Animator is stopped mid-clip, the icon may keep a scale the animation left
        // behind; the next step sets it back to 1.
        skullybucksPanel.GetComponent<Animator>().enabled = false;

        // To counter the odd scales that happen in animations
        skullybucksIcon.transform.localScale = new UnityEngine.Vector3(1, 1, 1);
    }

    #endregion
}
