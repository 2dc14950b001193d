/*
 * Animates a skull character and plays its voice clips. Board and player events start talk and
 * laugh sequences, while the public methods play indexed clips from three arrays with a Talk
 * animation lasting as long as the clip and an optional callback at the end. Timed steps use
 * coroutines or paused DOTween sequences that callers may extend before playing. All playback goes
 * through audioSource and one Animator, so a new clip replaces what was playing, and StopAudio
 * returns the skull to idle.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class SkullAnimationController : MonoBehaviour
{
    public AudioClip[] jailPlayerColorAudio;
    public AudioClip[] turnAudio;
    public AudioClip[] skullAudio;

    Animator skullAnimator;

    public GameObject doNotInteractPanel;
    public static System.Action OnSkullTalkCompleted;
    public static System.Action OnRandomSkullLaughCompleted;
    public static System.Action<string> OnWinnerAnimationCompleted;

    public static System.Action Onlaugh;
    public static System.Action OnSpeak;

    public AudioSource audioSource;
    public AudioSource audioSource2;
    public static SkullAnimationController instance;

    void OnEnable()
    {
        BoardController.OnSkullTalkStart += StartTalk;
        LorvoNex.BoardView.OnSkullLaughForWinner += StartWinnerSkullLaugh;
        LorvoNex.Player.OnPlayRandomSkullLaugh += RandomSkullLaugh;
        BoardTile.OnPlayRandomSkullLaugh += RandomSkullLaugh;
        LorvoNex.Player.OnPlayRandomSkullLaughOnly += RandomSkullLaughOnly;
        // Last instance enabled wins; the handlers are detached in OnDisable and attached again here.
        instance = this;
    }

    void Start()
    {
        // The Animator is looked up in Start, after OnEnable has already attached the event
        // handlers.
        skullAnimator = transform.GetComponent<Animator>();
    }

    void OnDisable()
    {
        BoardController.OnSkullTalkStart -= StartTalk;
        LorvoNex.BoardView.OnSkullLaughForWinner -= StartWinnerSkullLaugh;
        LorvoNex.Player.OnPlayRandomSkullLaugh -= RandomSkullLaugh;
        BoardTile.OnPlayRandomSkullLaugh -= RandomSkullLaugh;
        LorvoNex.Player.OnPlayRandomSkullLaughOnly -= RandomSkullLaughOnly;
    }

    void StartTalk()
    {
        skullAnimator.Play("Talk");

        audioSource.clip = skullAudio[(int)SkullAudio.GoodLuck];
        audioSource.Play();

        StartCoroutine(SkullAudioAnimationEnd(skullAudio[(int)SkullAudio.GoodLuck].length));
    }

    IEnumerator SkullAudioAnimationEnd(float time)
    {
        // The laugh starts 3s in and the second wait counts from there, so idle comes 0.5s before
        // the clip ends: for an 8s clip, laugh at 3s and idle at 7.5s.
        yield return new WaitForSeconds(3f);
        PlaySkullAnimation("laugh");

        yield return new WaitForSeconds(time - 3.5f);
        PlaySkullAnimation("skullIdle");

        OnSkullTalkCompleted();
    }

    void StartWinnerSkullLaugh(string message)
    {
        Sequence s = GenerateLaughSequence((int)SkullAudio.Laugh, true);

        s.AppendCallback(() => { OnWinnerAnimationCompleted(message); });
        s.Play();

        // The panel is switched on here and is not switched off anywhere in this class.
        doNotInteractPanel.SetActive(true);
    }

    void RandomSkullLaugh()
    {
        Debug.Log("RandomSkullLaugh");
        Sequence s = GenerateLaughSequence((int)SkullAudio.GoodLuck, false);

        s.AppendCallback(() => { OnRandomSkullLaughCompleted(); });
        s.Play();
    }

    void RandomSkullLaughOnly()
    {
        Debug.Log("RandomSkullLaughOnly");
        Sequence s = GenerateLaughSequence((int)SkullAudio.GoodLuck, false);

        s.Play();
    }

    Sequence GenerateLaughSequence(int audioIndex, bool includeTalk)
    {
        audioSource.time = 0f;
        // The clip is set when the sequence is built, not when it plays, so playing another clip
        // before Play changes what this sequence sounds like.
        audioSource.clip = skullAudio[audioIndex];
        float time = skullAudio[audioIndex].length;

        Sequence s = DOTween.Sequence();
        // Paused so the caller can append its own callbacks before calling Play.
        s.Pause();

        if (includeTalk)
        {
            s.AppendCallback(() => { PlaySkullAnimation("Talk"); audioSource.Play(); });
            s.AppendInterval(3f);
        }
        else
        {
            // Without the talk part the clip starts 3s in, skipping the spoken opening, and the
            // laugh animation begins at once.
            s.AppendCallback(() => { audioSource.time = 3; audioSource.Play(); });
        }

        s.AppendCallback(() => { PlaySkullAnimation("laugh"); });
        // Idle comes time minus 3.5s after the laugh starts: for a 6s clip played from 3s, the
        // skull goes idle at 2.5s while the last 0.5s of audio still plays.
        s.AppendInterval(time - 3.5f);
        s.AppendCallback(() => { PlaySkullAnimation("skullIdle"); });

        return s;
    }

    /**************************AUDIOS*********************************/

    public void PlayDiceRollAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.ROLL_DICE_AUDIO, callback);
    }

    public void PlayPluckCardAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.DRAW_D_CARD, callback);
    }

    public void PlayAttackedAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.GAMBIT_AUDIO, callback);
    }

    public void PlayBaserunnerAtackSkullerAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.AUD_BASERUNNER_ATACK_SKULLER, callback);
    }

    public void PlaySkullerAttackeBaserunnerAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.SKULLER_ATTACKE_BASERUNNER, callback);
    }

    public void PlayMakeChoiceAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.MAKE_CHOICE_AUDIO, callback);
    }

    public void PlayDiceRollFirstbattleAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.ROLL_DICE_AUDIO12, callback);
    }

    public void PlayBaserunnerAtackSkullerOnBase12Audio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.BASERUNNER_ATACK_SKULLER_ON_BASE12, callback);
    }

    public void PlayJailArrestedAudio(int audIndex, System.Action callback = null)
    {
        float time = jailPlayerColorAudio[audIndex].length;
        // Resets the start point, which GenerateLaughSequence may have left at 3s.
        audioSource.time = 0.0f;
        audioSource.clip = jailPlayerColorAudio[audIndex];
        StartCoroutine(PlayAudioWithAnimation(time, callback));
    }

    public void JailSkullLaugh(System.Action callback = null)
    {
        Debug.Log("JailSkullLaugh");
        Sequence s = GenerateLaughSequence((int)SkullAudio.GoodLuck, false);
        s.AppendCallback(() => { if (callback != null) callback(); });
        s.Play();
    }

    public void FreeFromJailOptionAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.G_MAY_GO_AUDIO, callback);
    }

    public void PlayPlayerExemptedToJailAudio(System.Action callback = null)
    {
        PlayAudio((int)SkullAudio.AUD_PLAYER_EXEMPTED_TO_JAIL, callback);
    }

    public void PlayTurnAudio(int audIndex, System.Action callback = null)
    {
        float time = turnAudio[audIndex].length;
        audioSource.time = 0.0f;
        audioSource.clip = turnAudio[audIndex];
        StartCoroutine(PlayAudioWithAnimation(time, callback));
    }

    public void PlayAudio(int audIndex, System.Action callback = null)
    {
        // Shared path for skullAudio clips, indexed through the SkullAudio enum; the other two
        // arrays use the same coroutine.
        float time = skullAudio[audIndex].length;
        audioSource.time = 0.0f;
        audioSource.clip = skullAudio[audIndex];
        StartCoroutine(PlayAudioWithAnimation(time, callback));
    }

    IEnumerator PlayAudioWithAnimation(float time, System.Action callback)
    {
        audioSource.Play();
        PlaySkullAnimation("Talk");

        // Waits the full clip length, then idles and calls back if a callback was given.
        yield return new WaitForSeconds(time);
        PlaySkullAnimation("skullIdle");

        if (callback != null)
            callback();
    }

    public void StopAudio()
    {
        if (audioSource.isPlaying)
        {
            // Stopping all coroutines also drops pending callbacks and OnSkullTalkCompleted;
            // DOTween laugh sequences are not coroutines and keep running.
            StopAllCoroutines();
            audioSource.Stop();
            audioSource.time = 0.0f;
            PlaySkullAnimation("skullIdle");
        }
    }

    void PlaySkullAnimation(string animation)
    {
        skullAnimator.Play(animation);
    }
}
