/*
 * Base class for contract tiles that share an inspector-assigned business logo and star rating.
 * Awake logs an error and the game object when either one is missing.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public abstract class ContractContainerUI : MonoBehaviour
{
    public Image businessLogo;
    public StarRatingUI stars;

    public virtual void Awake()
    {
        if (businessLogo == null || stars == null)
        {
            Debug.LogError("Check connections in ContractContainerUI!");
            Debug.Log(this.gameObject);
        }
    }
}
