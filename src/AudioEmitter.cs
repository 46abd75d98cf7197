/*
 * Plays UI sounds in response to pointer events on this object. Each handler passes its event type
 * to EmitAudio, which plays every configured AudioEmission of that type through AudioController's
 * non-positional PlayAudio.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class AudioEmitter : MonoBehaviour, IPointerEnterHandler, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler
{
    public bool suppressAudio;
    public AudioEmission[] audioEmissions;

    void EmitAudio(Enums.PointerInvokerType pointerInvokerType)
    {
        for (int i = 0; i < audioEmissions.Length; i += 1)
        {
            // With suppressAudio set, only Enter emissions still play; any other event returns
            // before playing anything.
            if (suppressAudio && pointerInvokerType != Enums.PointerInvokerType.Enter)
            {
                return;
            }

            // Several emissions may share one event type, and each of them plays.
            if (audioEmissions[i].pointerInvokerType == pointerInvokerType)
            {
                AudioController.Instance.PlayAudio(audioEmissions[i].audioClipToEmit, audioEmissions[i].randomizePitch, audioEmissions[i].volumeModifier, audioEmissions[i].pitchModifier, audioEmissions[i].isPrioritized);
            }
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        EmitAudio(Enums.PointerInvokerType.Enter);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        EmitAudio(Enums.PointerInvokerType.Down);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        EmitAudio(Enums.PointerInvokerType.Up);
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        EmitAudio(Enums.PointerInvokerType.Click);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        EmitAudio(Enums.PointerInvokerType.Exit);
    }
}

/// <summary>
/// Binds one sound to one pointer event. The modifiers default to 1, and PlayAudio also reads a
/// value of 0 as 1.
/// </summary>
[System.Serializable]
public class AudioEmission
{
    public Enums.AudioClip audioClipToEmit;
    public Enums.PointerInvokerType pointerInvokerType;
    public bool randomizePitch;
    public bool isPrioritized;
    public float volumeModifier = 1f;
    public float pitchModifier = 1f;
}
