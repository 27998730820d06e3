/*
 * Resets the referenced chat scrollbar to 0 when this message starts.
 */
using UnityEngine;
using UnityEngine.UI;
public class ChatMessageScript : MonoBehaviour
{
    [SerializeField] private Scrollbar ChatScroll;

    private void Start()
    {
        ChatScroll.value = 0;
    }
}
