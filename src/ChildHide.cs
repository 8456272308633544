/*
 * Makes a character hide when something enters its trigger and reappear on exit. The meaning of
 * the "hide" bool flips once hadConversation is true. On exactly the second entry it activates a
 * message. When that message reports it was shown, the quest starts: the flag is set, questStarted
 * fires, and the character stops hiding.
 */
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(BoxCollider2D), typeof(Animator))]
public class ChildHide : MonoBehaviour
{
    [SerializeField] private Message dialogAfterEntry;
    [SerializeField] private bool hadConversation;
    public UnityEvent questStarted = new UnityEvent();

    private int entryAmount;
    private Animator animator;

    private void OnTriggerEnter2D()
    {
        animator.SetBool("hide", !hadConversation);
        entryAmount++;
        // The counter must equal exactly 2, so only the second entry activates the message; every
        // later entry skips it.
        if(entryAmount == 2 && dialogAfterEntry != null)
        {
            dialogAfterEntry.gameObject.SetActive(true);
        }
    }

    private void OnTriggerExit2D()
    {
        animator.SetBool("hide", hadConversation);
    }

    private void QuestActivated()
    {
        // Unsubscribing keeps the quest from starting twice if the message is shown again.
        dialogAfterEntry.onMessageShowed.RemoveListener(QuestActivated);
        hadConversation = true;
        questStarted.Invoke();
        animator.SetBool("hide", false);
    }

    private void Start()
    {
        animator = GetComponent<Animator>();
        if(dialogAfterEntry != null)
        {
            dialogAfterEntry.gameObject.SetActive(false);
            dialogAfterEntry.onMessageShowed.AddListener(QuestActivated);
        }
    }
}
