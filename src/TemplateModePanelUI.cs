/*
 * Runs the form for saving, editing and uploading a template: name, description, comma-separated
 * tags and an icon chosen by cycling through TemplateController.iconSprites. InitializePanel must
 * run first to find the fields and wire the buttons. OpenSaveTemplatePanel clears the form and
 * sets currentTemplate to null, while OpenEditTemplatePanel fills it from an existing template.
 * That field then decides whether saving creates a new template or reserializes the current one.
 * While the panel is shown, Update blocks player keyboard input whenever a text field has focus.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class TemplateModePanelUI : Singleton<TemplateModePanelUI>
{
	/// <summary>
	/// Null while a new template is being created; set to the edited template, or to the one just
	/// saved, so later saves go through ReserializeTemplate.
	/// </summary>
	private Template currentTemplate;

	private TMP_InputField templateNameInput;

	private TMP_InputField templateDescriptionInput;

	private TMP_InputField templateTagsInput;

	private Button saveTemplateButton;

	private Button uploadTemplateButton;

	private Button closeButton;

	private Button arrowLeftButton;

	private Button arrowRightButton;

	private Image iconImage;

	/// <summary>
	/// Index into TemplateController.iconSprites; it is shown in iconImage and passed on when
	/// saving.
	/// </summary>
	private int iconIndex;

	public bool isDisplayed;

	public void InitializePanel()
	{
		this.templateNameInput = base.transform.Find("MainPanel/TemplateNameInputField").GetComponent<TMP_InputField>();
		this.templateDescriptionInput = base.transform.Find("MainPanel/TemplateDescriptionInputField").GetComponent<TMP_InputField>();
		this.templateTagsInput = base.transform.Find("MainPanel/TemplateTagsInputField").GetComponent<TMP_InputField>();
		this.saveTemplateButton = base.transform.Find("MainPanel/SaveTemplateButton").GetComponent<Button>();
		this.uploadTemplateButton = base.transform.Find("MainPanel/UploadTemplateButton").GetComponent<Button>();
		this.closeButton = base.transform.Find("MainPanel/CloseButton").GetComponent<Button>();
		this.arrowLeftButton = base.transform.Find("MainPanel/IconSelection/ArrowLeft").GetComponent<Button>();
		this.arrowRightButton = base.transform.Find("MainPanel/IconSelection/ArrowRight").GetComponent<Button>();
		this.iconImage = base.transform.Find("MainPanel/IconSelection/Icon").GetComponent<Image>();
		this.saveTemplateButton.onClick.AddListener(delegate()
		{
			this.SerializeTemplate();
		});
		this.uploadTemplateButton.onClick.AddListener(delegate()
		{
			this.UploadTemplate();
		});
		this.closeButton.onClick.AddListener(delegate()
		{
			// Closing drops the controller's current template before hiding.
			Singleton<TemplateController>.Instance.currentTemplate = null;
			this.ShowHidePanel(false);
		});
		this.arrowLeftButton.onClick.AddListener(delegate()
		{
			// Wraps around: with 5 sprites, left from 0 goes to 4 and right from 4 goes to 0.
			if (this.iconIndex == 0)
			{
				this.iconIndex = Singleton<TemplateController>.Instance.iconSprites.Length - 1;
			}
			else
			{
				this.iconIndex--;
			}
			this.iconImage.sprite = Singleton<TemplateController>.Instance.iconSprites[this.iconIndex];
		});
		this.arrowRightButton.onClick.AddListener(delegate()
		{
			if (this.iconIndex == Singleton<TemplateController>.Instance.iconSprites.Length - 1)
			{
				this.iconIndex = 0;
			}
			else
			{
				this.iconIndex++;
			}
			this.iconImage.sprite = Singleton<TemplateController>.Instance.iconSprites[this.iconIndex];
		});
	}
	private void Update()
	{
		if (this.isDisplayed)
		{
			// Checked every frame so typing in a field never reaches game controls; when focus
			// leaves the fields, input is restored.
			if (this.templateNameInput.isFocused || this.templateDescriptionInput.isFocused || this.templateTagsInput.isFocused)
			{
				PlayerInputController.allowPlayerKeyboardInput = false;
				return;
			}
			PlayerInputController.allowPlayerKeyboardInput = true;
		}
	}
	public void ShowHidePanel(bool status)
	{
		// Repeated calls with the same state do nothing, so hiding twice won't reset input or the
		// picker twice.
		if (this.isDisplayed == status)
		{
			return;
		}
		this.isDisplayed = status;
		// Any placeable panel is closed whenever this one opens or closes.
		Singleton<PlaceablePanelUI>.Instance.ShowHidePanel(false);
		base.gameObject.SetActive(status);
		if (!status)
		{
			PlayerInputController.allowPlayerKeyboardInput = true;
			Singleton<TemplateController>.Instance.ActivateDeactivateTemplatePicker(false);
			return;
		}
		// Upload is hidden without a working Steam connection; nothing here re-enables it.
		if (SteamManager.Instance.isNonSteamVersion || !SteamManager.Initialized)
		{
			Utils.AttemptEnableDisableGameObject(this.uploadTemplateButton.gameObject, false);
		}
	}
	public void OpenSaveTemplatePanel()
	{
		this.ShowHidePanel(true);
		this.currentTemplate = null;
		this.SetTextValues();
		this.SetImageValues();
		// Upload stays disabled until the new template has been saved once.
		this.uploadTemplateButton.interactable = false;
	}
	private void SerializeTemplate()
	{
		string templateName = this.templateNameInput.text;
		if (templateName.Equals(""))
		{
			DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("TemplateModePanelUI.cs.key.specify-name"), false, TextAlignmentOptions.Center);
			return;
		}
		Template template;
		// A name counts as taken only when it belongs to another template, so keeping the edited
		// template's own name is allowed.
		bool nameTaken = Singleton<TemplateController>.Instance.templates.TryGetValue(templateName, out template) && template != this.currentTemplate;
		if (this.currentTemplate == null)
		{
			if (nameTaken)
			{
				// For a new template a clash asks whether to overwrite; the answer goes to
				// SerializeTemplate(bool), which saves only on true.
				DialogPanel.Instance.ShowQuestionPanel(new Action<bool>(this.SerializeTemplate), LocalizationManager.GetLocalizedValue("TemplateModePanelUI.cs.key.overwrite"), true, false, false);
				return;
			}
			this.SerializeTemplate(true);
			return;
		}
		else
		{
			if (nameTaken)
			{
				// An edited template may not be renamed onto another template's name; this is
				// refused without a prompt.
				DialogPanel.Instance.ShowMessagePanel(LocalizationManager.GetLocalizedValue("TemplateModePanelUI.cs.key.0"), false, TextAlignmentOptions.Center);
				return;
			}
			this.ReserializeTemplate();
			return;
		}
	}
	private void SerializeTemplate(bool status)
	{
		if (status)
		{
			this.currentTemplate = Singleton<TemplateController>.Instance.SerializeTemporaryTemplate(this.templateNameInput.text, this.templateDescriptionInput.text, this.templateTagsInput.text, this.iconIndex);
			this.uploadTemplateButton.interactable = true;
			Singleton<InteractionPanelUI>.Instance.BubbleTemplateButton();
		}
	}
	private void ReserializeTemplate()
	{
		string name = this.currentTemplate.name;
		// The tags text is split on commas, so "a,b" becomes ["a","b"]; the old name is passed
		// along with the new values.
		this.currentTemplate = Singleton<TemplateController>.Instance.ReserializeTemplate(this.currentTemplate, this.templateNameInput.text, this.templateDescriptionInput.text, this.templateTagsInput.text.Split(new char[]
		{
			','
		}), this.iconIndex, name);
		this.uploadTemplateButton.interactable = true;
		Singleton<InteractionPanelUI>.Instance.BubbleTemplateButton();
		// Keeping the same name only refreshes its button icon; a rename removes the entry under
		// the old name.
		if (name.Equals(this.templateNameInput.text))
		{
			Singleton<TemplateController>.Instance.UpdateButton(name, this.currentTemplate.buttonIconIndex);
			return;
		}
		Singleton<TemplateController>.Instance.DeleteFromTemplateDictionary(name);
	}
	private void UploadTemplate()
	{
		// A false result shows the save-first message instead of starting an upload.
		if (Singleton<TemplateController>.Instance.UploadTemplate(this.templateNameInput.text))
		{
			DialogPanel.Instance.ShowMessagePanel("Template is uploading!", false, TextAlignmentOptions.Center);
			return;
		}
		DialogPanel.Instance.ShowMessagePanel("You need to save the changes first!", false, TextAlignmentOptions.Center);
	}
	public void OpenEditTemplatePanel(Template template)
	{
		this.ShowHidePanel(true);
		this.currentTemplate = template;
		this.SetTextValues(template);
		this.SetImageValues(template);
	}
	private void SetTextValues()
	{
		this.templateNameInput.text = "";
		this.templateDescriptionInput.text = "";
		this.templateTagsInput.text = "";
	}
	private void SetTextValues(Template template)
	{
		this.templateNameInput.text = template.name;
		this.templateDescriptionInput.text = template.description;
		string tagsText = "";
		// Tags are joined with "," for display; ["a","b","c"] becomes "a,b,c", with no
		// separator after the last.
		for (int i = 0; i < template.tags.Length; i++)
		{
			tagsText += template.tags[i];
			if (i <= template.tags.Length - 2)
			{
				tagsText += ",";
			}
		}
		this.templateTagsInput.text = tagsText;
	}
	private void SetImageValues()
	{
		// New templates start on icon 0, and iconIndex is reset to match.
		this.iconIndex = 0;
		this.iconImage.sprite = Singleton<TemplateController>.Instance.iconSprites[0];
	}
	private void SetImageValues(Template template)
	{
		// Reading the index back keeps later arrow presses cycling from the template's own icon.
		this.iconIndex = template.buttonIconIndex;
		this.iconImage.sprite = Singleton<TemplateController>.Instance.iconSprites[template.buttonIconIndex];
	}
}
