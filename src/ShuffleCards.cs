using System;
using System.Collections.Generic;
using UnityEngine;
using Config;

/// <summary>
/// The silver and gold decks. Both are built from the order the master sent at game start, so every
/// client draws the same card: the chosen deck's next card is drawn, the camera zooms to that deck,
/// the card is shown for a moment, and once the camera is back the card goes to the player.
/// </summary>
public class ShuffleCards : MonoBehaviour
{
    public static Action<CardType, int> OncardSelected;
    public static Action<CameraAnimations> OnCardZoomIn;
    public static Action OnZoomOutCamera;

    public GameObject silverCard;
    public GameObject goldCard;
    public float showCardTime = 2f;

    List<int> silverDeck = new List<int>();
    List<int> goldDeck = new List<int>();
    int silverIndex;
    int goldIndex;
    CardType drawnCard;

    void Awake()
    {
        BoardController.OnCreateDeck += CreateDeck;
        PhotonRPCController.OnShuffleDeckRPCReceived += DrawCard;
        ZoomCamera.OnCardZoomPlayed += ShowCard;
        ZoomCamera.OnCardZoomOut += CardZoomOut;
    }

    void OnDestroy()
    {
        BoardController.OnCreateDeck -= CreateDeck;
        PhotonRPCController.OnShuffleDeckRPCReceived -= DrawCard;
        ZoomCamera.OnCardZoomPlayed -= ShowCard;
        ZoomCamera.OnCardZoomOut -= CardZoomOut;
    }

    void CreateDeck()
    {
        DeckData deckData = BoardData.instance.deckData;
        silverDeck = new List<int>(deckData.silver);
        goldDeck = new List<int>(deckData.gold);
        silverIndex = 0;
        goldIndex = 0;
        ShowCardObjects(false);
    }

    /// <summary>
    /// A deck that runs out starts again from its first card.
    /// </summary>
    void DrawCard(string deckColor)
    {
        // A player who rejoined missed the start; the order comes from the synced game instead
        // (before the first sync it knows no order and sees no card).
        if (silverDeck.Count == 0 || goldDeck.Count == 0)
        {
            if (BoardData.instance.deckDataStr == null)
                return;
            BoardData.instance.SetDecks(BoardData.instance.deckDataStr);
            CreateDeck();
        }

        DeckColor deck = (DeckColor)Enum.Parse(typeof(DeckColor), deckColor);
        if (deck == DeckColor.SILVER)
        {
            drawnCard = (CardType)silverDeck[silverIndex % silverDeck.Count];
            silverIndex++;
            OnCardZoomIn?.Invoke(CameraAnimations.FOCUS_BULLPIN1);
        }
        else
        {
            drawnCard = (CardType)goldDeck[goldIndex % goldDeck.Count];
            goldIndex++;
            OnCardZoomIn?.Invoke(CameraAnimations.FOCUS_BULLPIN2);
        }
    }

    void ShowCard(DeckColor deck)
    {
        GameObject card = deck == DeckColor.SILVER ? silverCard : goldCard;
        if (card != null)
            card.SetActive(true);
        Utils.CreateStatusMessage(drawnCard.ToString().Replace("_", " "));

        CoroutineWorker worker = Utils.CreateCoroutineWorker();
        worker.OnCoroutineCompleted += HideCard;
        worker.StartWaitCoroutine(showCardTime);
    }

    void HideCard(object data)
    {
        ShowCardObjects(false);
        OnZoomOutCamera?.Invoke();
    }

    void ShowCardObjects(bool on)
    {
        if (silverCard != null)
            silverCard.SetActive(on);
        if (goldCard != null)
            goldCard.SetActive(on);
    }

    void CardZoomOut(DeckColor deck)
    {
        OncardSelected?.Invoke(drawnCard, BoardData.instance.CurrentPlayerTurn);
    }
}
