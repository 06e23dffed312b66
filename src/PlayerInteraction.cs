/*
 * Turns the player's clicks in the scavenge level into grabbing the nearest item, or, inside the
 * shelter radius, emptying the carried inventory into the shelter. Each action sets an animator
 * flag for _actionTime seconds and blocks further clicks until it ends. Clicks are also ignored
 * while GameFlow reports a pause. In a scavenge challenge, the setup's collect list is shown in
 * the CollectGUI. GameFlow calls IsInShelter when time runs out to decide whether the player was
 * saved.
 */
using System.Collections;
using System.Collections.Generic;
using Assets.Scripts.GUI.Scavenge;
using Assets.Scripts.Gameplay.Scavenge.Inputs;
using UnityEngine;

public class PlayerInteraction : MonoBehaviour
{
    [SerializeField]
    private PlayerInventory _playerInventory;
    [SerializeField]
    private Animator _animator;
    [SerializeField]
    private CollectGUI _collectGUI;
    [SerializeField]
    private float _reach = 2.0f;
    [SerializeField]
    private float _shelterRadius = 3.0f;
    [SerializeField]
    private float _actionTime = 0.5f;
    [SerializeField]
    private float _grabLimitDelay = 0.5f;

    private GameFlow _gameFlow;
    private bool _busy;
    private List<Item> _toCollect = new List<Item>();

    private void Start()
    {
        _gameFlow = FindObjectOfType<GameFlow>();
        _playerInventory.Initialize();
        InputController.OnClick += OnClick;

        bool challenge = GameSessionData.Instance.Setup.GameType == EGameType.CHALLENGE_SCAVENGE;
        if (_collectGUI)
        {
            _collectGUI.SetActive(challenge);
            if (challenge)
            {
                foreach (GameObject template in GameSessionData.Instance.Setup.CollectItems)
                {
                    Item item = template.GetComponentInChildren<Item>();
                    // A setup's item is a template, not a pickable object of this scene.
                    template.SetActive(false);
                    if (item)
                    {
                        _toCollect.Add(item);
                        _collectGUI.AddItem(item);
                    }
                }
            }
        }
    }

    public void DelayShowGrabLimit()
    {
        StartCoroutine(ShowGrabLimit());
    }

    private IEnumerator ShowGrabLimit()
    {
        yield return new WaitForSeconds(_grabLimitDelay);
        _playerInventory.ShowGrabLimit();
    }

    private void OnClick()
    {
        if (_busy || (_gameFlow && _gameFlow.Paused))
            return;

        // Inside the shelter with something carried, a click only drops. Grabbing needs an empty
        // inventory or being outside the radius.
        if (IsInShelter() && !_playerInventory.IsInventoryEmpty())
        {
            _playerInventory.DropEverythingToBunker();
            StartCoroutine(Hold("dropping"));
            return;
        }

        Item item = NearestItem();
        if (item == null)
            return;

        // When AddItem refuses, the grab limit is reached: the item stays in the scene and the
        // limit is shown after _grabLimitDelay.
        if (!_playerInventory.AddItem(item))
        {
            DelayShowGrabLimit();
            return;
        }

        // Deactivating the item also stops NearestItem from finding it again, because
        // FindObjectsOfType skips inactive objects.
        item.gameObject.SetActive(false);
        StartCoroutine(Hold("grabbing"));

        // Matches by survival name and strikes only the first listed item, so two wanted items
        // with one name take two grabs.
        Item listed = _toCollect.Find(x => x.SurvivalName == item.SurvivalName);
        if (listed)
        {
            _toCollect.Remove(listed);
            _collectGUI.RemoveItem(listed);
        }
    }

    private IEnumerator Hold(string animatorBool)
    {
        _busy = true;
        _animator.SetBool(animatorBool, true);
        yield return new WaitForSeconds(_actionTime);
        _animator.SetBool(animatorBool, false);
        _busy = false;
    }

    public bool IsInShelter()
    {
        ShelterInventory shelter = GlobalTools.GetShelterInventory();
        // False when the scene has no ShelterInventory.
        return shelter && Vector3.Distance(shelter.transform.position, transform.position) <= _shelterRadius;
    }

    private Item NearestItem()
    {
        Item nearest = null;
        float nearestDistance = _reach;
        foreach (Item item in FindObjectsOfType<Item>())
        {
            float distance = Vector3.Distance(item.transform.position, transform.position);
            // Only items within _reach count; when distances are equal, the one found later wins.
            if (distance <= nearestDistance)
            {
                nearest = item;
                nearestDistance = distance;
            }
        }
        return nearest;
    }
}
