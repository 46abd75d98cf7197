/*
 * Controls one row that assigns workers or vehicles of a single type to a terminal area. The row
 * shows an icon with a tooltip, the assigned count with increase and decrease buttons, and the
 * available count in brackets. InitializeContainer caches children and wires the buttons once, and
 * one of the public SetContainerValues overloads then binds a type and shows the row. Each button
 * press moves units between the available and assigned counts locally and sends the signed change
 * to JobTaskController. ResetContainerValues clears and hides the row.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class JobTaskAgentAssignmentContainerUI : MonoBehaviour
{
  private int terminalAreaNbr;
  /// <summary>
  /// AlterAssignedNbr uses employeeType unless it is All, and otherwise uses vehicleType. The
  /// vehicle overload leaves employeeType as it was, so it has to be All, as ResetContainerValues
  /// sets it, for presses to reach the vehicle branch.
  /// </summary>
  private Enums.EmployeeType employeeType;
  private Enums.VehicleType vehicleType;
  private int assignedNbr;
  private int availableNbr;
  private Image iconImage;
  private HoverToolTip iconImageHoverToolTip;
  private TextMeshProUGUI assignedNbrText;
  private Button increaseAssignedButton;
  private Button decreaseAssignedButton;
  private TextMeshProUGUI availableNbrText;

  public void InitializeContainer()
  {
    this.iconImage = this.transform.Find("Icon").GetComponent<Image>();
    this.iconImageHoverToolTip = this.iconImage.GetComponent<HoverToolTip>();
    this.assignedNbrText = this.transform.Find("AssignmentControl/AmountText").GetComponent<TextMeshProUGUI>();
    this.increaseAssignedButton = this.transform.Find("AssignmentControl/IncreaseButton").GetComponent<Button>();
    this.decreaseAssignedButton = this.transform.Find("AssignmentControl/DecreaseButton").GetComponent<Button>();
    this.increaseAssignedButton.onClick.AddListener((UnityAction) (() => this.AlterAssignedNbr(true)));
    this.decreaseAssignedButton.onClick.AddListener((UnityAction) (() => this.AlterAssignedNbr(false)));
    this.availableNbrText = this.transform.Find("AvailableNbrText").GetComponent<TextMeshProUGUI>();
  }

  public void SetContainerValues(
    int terminalAreaNbr,
    Enums.VehicleType vehicleType,
    int assignedNbr,
    int availableNbr,
    bool unclaimed)
  {
    this.terminalAreaNbr = terminalAreaNbr;
    this.vehicleType = vehicleType;
    // Both public overloads turn their type into an icon, a color and a localized tooltip name,
    // then share the private overload below.
    this.SetContainerValues(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetVehicleIcon(vehicleType), SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorByVehicleType(vehicleType), LocalizationManager.GetGenericKeyFromEnum<Enums.VehicleType>(vehicleType, true), assignedNbr, availableNbr, unclaimed);
  }

  public void SetContainerValues(
    int terminalAreaNbr,
    Enums.EmployeeType employeeType,
    int assignedNbr,
    int availableNbr,
    bool unclaimed)
  {
    this.terminalAreaNbr = terminalAreaNbr;
    this.employeeType = employeeType;
    this.SetContainerValues(SingletonNonDestroy<DataPlaceholderUI>.Instance.GetStaffIcon(employeeType), SingletonNonDestroy<DataPlaceholderColors>.Instance.GetColorByEmployeeType(employeeType), LocalizationManager.GetGenericKeyFromEnum<Enums.EmployeeType>(employeeType, true), assignedNbr, availableNbr, unclaimed);
  }

  private void SetContainerValues(
    Sprite iconSprite,
    Color iconColor,
    string jobTaskAgentTypeName,
    int assignedNbr,
    int availableNbr,
    bool unclaimed)
  {
    this.assignedNbr = assignedNbr;
    this.availableNbr = availableNbr;
    this.iconImage.sprite = iconSprite;
    this.iconImage.color = iconColor;
    this.iconImageHoverToolTip.headerToDisplay = jobTaskAgentTypeName;
    // The assigned count turns red when unclaimed is true.
    this.assignedNbrText.color = unclaimed ? Color.red : Color.white;
    this.assignedNbrText.text = assignedNbr.ToString();
    this.availableNbrText.text = "(" + availableNbr.ToString() + ")";
    this.SetButtonInteractionStates();
    this.gameObject.SetActive(true);
  }

  private void SetButtonInteractionStates()
  {
    // Increase is disabled when nothing is available, and decrease is disabled when nothing is
    // assigned. This keeps both counts from going below zero through the buttons.
    if (this.availableNbr == 0)
      this.increaseAssignedButton.interactable = false;
    else
      this.increaseAssignedButton.interactable = true;
    if (this.assignedNbr == 0)
      this.decreaseAssignedButton.interactable = false;
    else
      this.decreaseAssignedButton.interactable = true;
  }

  private void UpdateContainerValues()
  {
    this.assignedNbrText.text = this.assignedNbr.ToString();
    this.availableNbrText.text = "(" + this.availableNbr.ToString() + ")";
    this.SetButtonInteractionStates();
  }

  public void ResetContainerValues()
  {
    this.terminalAreaNbr = 0;
    this.employeeType = Enums.EmployeeType.All;
    this.vehicleType = Enums.VehicleType.All;
    this.assignedNbr = 0;
    this.availableNbr = 0;
    this.gameObject.SetActive(false);
    this.iconImage.sprite = null;
    this.iconImage.color = Color.white;
    this.assignedNbrText.text = "";
    this.availableNbrText.text = "";
  }

  private void AlterAssignedNbr(bool increase)
  {
    // Holding either Control key moves 10 units at once, and otherwise 1.
    int step = Input.GetKey(KeyCode.LeftControl) || Input.GetKey(KeyCode.RightControl) ? 10 : 1;
    int jobReqDelta = step;
    if (increase)
    {
      // The step is clamped to what is available. For example, with 4 available, a Ctrl-increase
      // moves 4, leaving 0 available and adding 4 to assigned.
      if (step >= this.availableNbr)
        jobReqDelta = this.availableNbr;
      this.availableNbr -= jobReqDelta;
      this.assignedNbr += jobReqDelta;
    }
    else
    {
      if (step >= this.assignedNbr)
        jobReqDelta = this.assignedNbr;
      this.availableNbr += jobReqDelta;
      this.assignedNbr -= jobReqDelta;
      // The delta is negated so the controller gets a negative change on decrease. For example,
      // with 3 assigned, a Ctrl-decrease sends -3.
      jobReqDelta = -jobReqDelta;
    }
    if (this.employeeType != Enums.EmployeeType.All)
      Singleton<JobTaskController>.Instance.AlterJobTaskAgentsPreferredTerminal(this.terminalAreaNbr, this.employeeType, jobReqDelta);
    else
      Singleton<JobTaskController>.Instance.AlterJobTaskAgentsPreferredTerminal(this.terminalAreaNbr, this.vehicleType, jobReqDelta);
    // Only the counts and button states are refreshed here. The icon and text colors stay as
    // SetContainerValues left them.
    this.UpdateContainerValues();
  }
}
