using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Assigns to the Template button instance its necessary buttons.
/// </summary>
public class TemplateButtonAssigner : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler
{
    [HideInInspector] public string templateName;       // Name of the template

    private Button templateButton;                      // Button to spawn the template               
    private Button deleteTemplateButton;                // Button to delete the template

    private Button editTemplateButton;                  // Button to edit the template

    [HideInInspector] public Transform originalParent;  // Parent transform where the button was instantiated

    bool initialized = false;

    private void Awake()
    {
        // The container is read from the controller singleton in Awake, so TemplateController must
        // already exist when a template button is instantiated.
        originalParent = TemplateController.Instance.templateButtonContainer;  // Set the original parent of the button

        SetOriginalParent();  // Change the container of the template button to its original one
    }

    // Adds the listener functions to the buttons of the template.
    void Start()
    {
        // Start can also run early from SetInteractive; this flag keeps the listeners from being
        // added twice.
        if(initialized)
        {
            return;
        }

        // Any missing child or component is logged rather than thrown, and the button is still
        // marked initialized afterwards.
        try
        {
            templateButton = transform.GetComponent<Button>();
            // The child names "DeleteButton" and "UploadButton" must match the prefab exactly,
            // because Find returns null otherwise.
            deleteTemplateButton = transform.Find("DeleteButton").GetComponent<Button>();
            editTemplateButton = transform.Find("UploadButton").GetComponent<Button>();

            // Show or hide the buttons when hovering on the template box
            Utils.AttemptEnableDisableGameObject(deleteTemplateButton.gameObject, false);
            Utils.AttemptEnableDisableGameObject(editTemplateButton.gameObject, false);

            // Add listener to each button for its calling method
            templateButton.onClick.AddListener(() => {
                TemplateController.Instance.SpawnTemplate(templateName);
            });

            deleteTemplateButton.onClick.AddListener(() => {
                // The dialog calls DeleteTemplate with the user's answer, and only a true answer
                // deletes anything.
                DialogPanel.Instance.ShowQuestionPanel(DeleteTemplate, "Are you sure you want to delete " + templateName + "?", true, false, false);
            });

            editTemplateButton.onClick.AddListener(() => {
                EditTemplate();
            });
        }
        catch(Exception e)
        {
            Debug.LogError("[TemplateButtonAssigner]: " + e.ToString() + "StackTrace: " + e.StackTrace);
        }
        

        initialized = true;

    }

    // Show the buttons when hovering on the template box
    public void OnPointerEnter(PointerEventData eventData)
    {
        // Play audio
        AudioController.Instance.PlayAudio(Enums.AudioClip.PointerEnter, true, 1, 1);

        // If Start failed to find these buttons, the hover handlers fail here on a null reference.
        Utils.AttemptEnableDisableGameObject(deleteTemplateButton.gameObject, true);
        Utils.AttemptEnableDisableGameObject(editTemplateButton.gameObject, true);

        // Check if the template is in the dictionary
        Template temp;
        // The description panel is shown only when the name still resolves to a template, so a
        // name that has been deleted or renamed shows nothing.
        if (TemplateController.Instance.TryGetTemplateFromDictionary(templateName, out temp))
        {
            // Show the description panel
            ObjectDescriptionPanelUI.Instance.ShowTemplatePanel(this.transform, temp.name,temp.description);
        }
    }

    // Hide the buttons when not hovering on the template box
    public void OnPointerExit(PointerEventData eventData)
    {
        Utils.AttemptEnableDisableGameObject(deleteTemplateButton.gameObject, false);
        Utils.AttemptEnableDisableGameObject(editTemplateButton.gameObject, false);
    }

    /// <summary>
    /// Delete template from the dictionary and remove it from the gameobject
    /// </summary>
    public void DeleteTemplate(bool action)
    {
        if (action == true)
        {
            TemplateController.Instance.DeleteFromTemplateDictionary(templateName);  // Delete the template from the template dictionary
            // The dictionary entry is removed before the object is destroyed, so no button is left
            // pointing at a missing template.
            Destroy(this.gameObject);  // Delete the gameobject of the template
        }
    }

    public void EditTemplate()
    {
        TemplateController.Instance.OpenEditTemplate(templateName);  // Open the Template controller UI
    }

    // Change the parent transform of the button
    public void SetOriginalParent()
    {
        if (originalParent != null)
        {
            transform.SetParent(originalParent);
        }
    }

    public void SetInteractive(bool status)
    {
        // Lets a caller set the state before Unity has run Start on a freshly spawned button.
        if (!initialized) Start();

        // The button can still be null if the lookup in Start threw.
        if (templateButton == null) {
            return;
        }
        
        templateButton.interactable = status;
    }
}
