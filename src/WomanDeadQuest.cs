/*
 * Chains quest stages together through the UnityEvents of trigger, item and door components. Start
 * hides the later-stage objects and subscribes the handlers, and each handler removes its own
 * listener so it runs once. The start dialog shows the bottles, the dying soldier and the medic.
 * Picking up any bottle hides all of them, opens the dead room and brings in the killers.
 * Delivering the bottle closes the hospital door and blocks the street. Entering the room and
 * finding the woman enable a follow-up dialog and the blood animation.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WomanDeadQuest : MonoBehaviour
{

    [Header("Диалог для старта квеста")]
    [SerializeField] private MessageOnEnter startDialog;

    [Header("Бутылки для подбора на празднике")]
    [SerializeField] private ActivateItemInHand[] bottles;
    [SerializeField] private Dialog bottleDalog;

    [Space]
    [SerializeField] private GameObject medicDialog;
    [SerializeField] private GameObject dyingRussian, deadRussian;

    [Space]
    [SerializeField] private GameObject doorToDeadRoom;
    [SerializeField] private GameObject tryToEnterRoomDialog;

    [Space]
    [SerializeField] private GameObject killerSniper;
    [SerializeField] private GameObject killers;

    [Space]
    [SerializeField] private Transform officerCleaner;
    [SerializeField] private GameObject cleanersDialog;

    [Space]
    [SerializeField] private GameObject bottle;
    [SerializeField] private MessageOnEnter bottleDelivered;

    [SerializeField] private GameObject onDeadRoomExitDialog;

    [Space]
    [SerializeField] private Animator bloodAnimator;
    [SerializeField] private MessageOnEnter womanFinded;

    [Space]
    [SerializeField] private GameObject streetBlockers;
    [SerializeField] private SpriteRenderer hospitalWall;
    [SerializeField] private Sprite closedDoor;

    private void Start()
    {
        doorToDeadRoom.SetActive(false);
        startDialog.OnGeneralEntered.AddListener(StartQuest);
        medicDialog.SetActive(false);
        dyingRussian.SetActive(false);
        deadRussian.SetActive(false);
        bottle.SetActive(false);
        bottleDelivered.OnGeneralEntered.AddListener(BottleDelivered);
        killers.SetActive(false);
        // The door listener is attached here, but the door itself is activated only by
        // OnBottlePickedUp.
        doorToDeadRoom.GetComponent<Door>().OnScreenFaded.AddListener(OnDeadRoomEntered);
        onDeadRoomExitDialog.SetActive(false);

        for (int i = 0; i < bottles.Length; i++)
        {
            bottles[i].OnGeneralEntered.AddListener(OnBottlePickedUp);
            bottles[i].gameObject.SetActive(false);
        }
        womanFinded.OnGeneralEntered.AddListener(OnWomanFinded);
        streetBlockers.SetActive(false);
    }


    private void StartQuest()
    {
        startDialog.OnGeneralEntered.RemoveListener(StartQuest);
        for (int i = 0; i < bottles.Length; i++)
        {
            bottles[i].gameObject.SetActive(true);
        }
        dyingRussian.SetActive(true);
        medicDialog.SetActive(true);
    }

    private void OnBottlePickedUp()
    {
        //Удаляеит остальыне бутылки
        for (int i = 0; i < bottles.Length; i++)
        {
            bottles[i].OnGeneralEntered.RemoveListener(OnBottlePickedUp);
            bottles[i].gameObject.SetActive(false);
        }
        //Цепляет дверь
        doorToDeadRoom.SetActive(true);
        tryToEnterRoomDialog.SetActive(false);

        //Цепляет мертвого
        deadRussian.SetActive(true);
        // The dead soldier's trigger is wired only now, so reaching him hides the medic only after
        // a bottle has been picked up.
        deadRussian.GetComponent<MessageOnEnter>().OnGeneralEntered.AddListener(OnDeadRussianDiaogStarted);
        //Цепляет убийц
        killers.SetActive(true);
        killerSniper.SetActive(false);
        //Удаляем офицера в отдел уборщиков
        officerCleaner.position = new Vector3(officerCleaner.position.x - 7f, officerCleaner.position.y);
        cleanersDialog.SetActive(false);

        StartCoroutine(StartBottleDialog());
    }

    IEnumerator StartBottleDialog()
    {
        // The bottle dialog starts one second after the pickup.
        yield return new WaitForSeconds(1f);
        DialogSystem.instance.StartDialog(bottleDalog);
    }
    private void OnDeadRussianDiaogStarted()
    {
        deadRussian.GetComponent<MessageOnEnter>().OnGeneralEntered.RemoveListener(OnDeadRussianDiaogStarted);
        medicDialog.SetActive(false);
    }
    private void BottleDelivered()
    {
        bottleDelivered.OnGeneralEntered.RemoveListener(BottleDelivered);
        bottle.SetActive(true);
        // Takes the item from the general's far hand and activates the bottle object in the scene.
        MainMenu.General.instance.RemoveItemFromHand(MainMenu.General.Hand.FarHand);


        streetBlockers.SetActive(true);
        // The wall sprite change and the street blockers both follow delivery, not pickup.
        hospitalWall.sprite = closedDoor;
    }
    private void OnDeadRoomEntered()
    {
        doorToDeadRoom.GetComponent<Door>().OnScreenFaded.RemoveListener(OnDeadRoomEntered);
        // The exit dialog object becomes active only after the door's screen fade, that is, once
        // the room has been entered.
        onDeadRoomExitDialog.SetActive(true);
    }
    private void OnWomanFinded()
    {
        womanFinded.OnGeneralEntered.RemoveListener(OnWomanFinded);
        // The blood animator is enabled only when the woman is found, so its animation plays from
        // that moment.
        bloodAnimator.enabled = true;
    }

}
