/*
 * Shows one or more statistics as line series over a recent time window on a WMG axis graph, and
 * lets a dropdown pick the interval between points. Initialize must run first because it resolves
 * every child reference and creates the graph. SetContainerValues styles the panel, SetAxisGraph
 * chooses the statistics and draws the first time, and Launch subscribes to StatisticsRepository,
 * whose NotifyStatisticsUpdated calls trigger redraws until Reset unsubscribes. The
 * graphDataNotLoaded flag links redraws: while true, the next redraw deletes and rebuilds every
 * series, and otherwise the existing series are refilled by index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using UnityEngine.Events;

public class GraphContainerUI : MonoBehaviour, IPoolableObject
{
	Canvas canvas;
	LayoutElement layoutElement;
	public bool graphLoaded;
	bool graphDataNotLoaded;
	Enums.StatisticType[] currentStatisticTypes;
	string statisticValueTypeLabel;
	List<GraphData> currentGraphs;
	Enums.TimeUnit timeUnit;
	int nbrOfXAxisTicks;
	int timeUnitInterval = 10;
	Color graphLabelsColor;
	Image containerBackground;
	TextMeshProUGUI headerText;
	Transform messageDisplay;
	TextMeshProUGUI messageText;
	TMP_Dropdown timeUnitDropdown;
	TextMeshProUGUI timeUnitDropdownLabel;
	Text yLabel;
	Text xLabel;
	GameObject graph;
	RectTransform graphRectTransform;
	WMG_Axis_Graph axisGraphHandler;
	bool isPercentage;
	List<string> tempXAxisLabels;
	int updateCounter;
	/// <summary>
	/// Lets the pool route this object to the UI pool.
	/// </summary>
	public Enums.ObjectPoolType ObjectPoolType {
		get { return Enums.ObjectPoolType.UI; }
	}

	public void Initialize()
	{
		canvas = GetComponent<Canvas>();
		layoutElement = GetComponent<LayoutElement>();
		containerBackground = transform.Find("GraphContainer").GetComponent<Image>();
		headerText = transform.Find("GraphContainer/HeaderText").GetComponent<TextMeshProUGUI>();
		timeUnitDropdown = transform.Find("GraphContainer/TimeUnitDropdown").GetComponent<TMP_Dropdown>();
		timeUnitDropdown.AddOptions(new List<string>{
			LocalizationManager.GetLocalizedValueVariables("generic.key.minute-plural", new string[]{"10"}),
			LocalizationManager.GetLocalizedValueVariables("generic.key.minute-plural", new string[]{"30"}),
			LocalizationManager.GetLocalizedValueVariables("generic.key.hour", new string[]{"1"}),
			LocalizationManager.GetLocalizedValueVariables("generic.key.hour", new string[]{"2"})});
		timeUnitDropdownLabel = timeUnitDropdown.transform.Find("Label").GetComponent<TextMeshProUGUI>();
		messageDisplay = transform.Find("GraphContainer/MessageDisplay");
		messageText = messageDisplay.Find("MessageText").GetComponent<TextMeshProUGUI>();

		graph = Instantiate(DataPlaceholderUI.Instance.GetGraphPrefab(Enums.GraphType.AreaShading), transform.Find("GraphContainer"));
		graphRectTransform = graph.GetComponent<RectTransform>();
		axisGraphHandler = graph.GetComponent<WMG_Axis_Graph>();
		yLabel = axisGraphHandler.transform.Find("YAxisLabel").GetComponent<Text>();
		xLabel = axisGraphHandler.transform.Find("XAxisLabel").GetComponent<Text>();
		axisGraphHandler.yAxis.AxisTitleString = "";
		axisGraphHandler.xAxis.AxisTitleString = "";
		// Runs after the dropdown options are added because it reads options[0] for the label, and
		// it sets the default of 10-minute steps.
		SetTimeUnitSetting(0);
		timeUnitDropdown.onValueChanged.AddListener(value => {
			SetTimeUnitSetting(value);
		});
		graphLoaded = false;
		// Hides the pooled panel and drops it from layout so it takes no space until Launch.
		canvas.enabled = false;
		layoutElement.ignoreLayout = true;
	}

    public void SetContainerValues(string graphTitle, Color containerBackgroundColor, Color graphLabelsColor, Vector2 graphSize, Vector2 graphPosition, bool isPercentage, int ticks) {

    	nbrOfXAxisTicks = ticks;
		graph.transform.localScale = Vector3.one;
		graphRectTransform.sizeDelta = graphSize;
		graph.transform.localPosition = graphPosition;
		this.isPercentage = isPercentage;
		headerText.text = graphTitle;
		headerText.color = graphLabelsColor;
		containerBackground.color = containerBackgroundColor;
		// Keeps the message overlay drawn above the newly sized graph.
		messageDisplay.SetAsLastSibling();
		this.graphLabelsColor = graphLabelsColor;
    }
	
	public void Launch() {
		StatisticsRepository.Instance.Subscribe(this);
		transform.SetAsLastSibling();
		canvas.enabled = true;
		layoutElement.ignoreLayout = false;
	}

	public void Reset() {
		StatisticsRepository.Instance.Unsubscribe(this);
		canvas.enabled = false;
		layoutElement.ignoreLayout = true;
	}

	public void NotifyStatisticsUpdated() {
		// Integer division throttles redraws to one per timeUnitInterval / 10 notifications. At 10
		// minutes, 10/1 = 10, so every call redraws. At 30, 30/3 = 10, so every third call
		// redraws. At 60 and 120, redraws happen on the 6th and 12th calls.
		updateCounter++;
		if(timeUnitInterval / updateCounter == 10) {
			UpdateAxisGraph(graphDataNotLoaded);
			updateCounter = 0;
		}
	}

	void UpdateAxisGraph(bool deleteSeries) {
		
		if(deleteSeries) {
			DeleteAllAxisGraphSeries();
		}
		// Builds labels backwards from the current world time, one per interval, for
		// nbrOfXAxisTicks - 1 steps. With fewer than two labels there is no axis to draw.
		tempXAxisLabels = TimeController.Instance.GetTimeStringsFromTimeWithInterval(TimeController.Instance.GetCurrentWorldTime(), timeUnit, timeUnitInterval, Enums.OperatorType.Subtract, nbrOfXAxisTicks - 1);
		if(tempXAxisLabels.Count < 2) {
			SetContainerAsUndisplayable();
			return;
		} 
		SetContainerAsDisplayable();
		// Requests one more point than there are labels.
		currentGraphs = StatisticsRepository.Instance.GetGraphDataListByDataType(currentStatisticTypes, tempXAxisLabels.Count + 1, timeUnit, timeUnitInterval);
		
		// Cleared once any series has more than two points, so an all-sparse result leaves it true
		// and forces a full rebuild next time.
		graphDataNotLoaded = true;
		if(currentGraphs.Count > 0) {
			axisGraphHandler.xAxis.AxisNumTicks = tempXAxisLabels.Count;
			axisGraphHandler.xAxis.axisLabels.SetList(tempXAxisLabels);
			axisGraphHandler.groups.SetList(tempXAxisLabels);

			if(timeUnitInterval == 1) {
				xLabel.text = LocalizationManager.GetLocalizedValueVariables("GraphContainerUI.cs.key.12", new string[]{timeUnit.ToString()});
			}
			else {
				xLabel.text = LocalizationManager.GetLocalizedValueVariables("GraphContainerUI.cs.key.13", new string[]{timeUnitInterval.ToString(), timeUnit.ToString()});
			}

			// Both bounds start at 0, so the y range always includes zero.
			float yMax = 0;
			float yMin = 0;
			AxisGraphData serie;
			WMG_Series seriesGroupBar = null;
			for(int i = 0; i < currentGraphs.Count; i++) {
				serie = currentGraphs[i] as AxisGraphData;
				seriesGroupBar = null;
				if(serie.serie.Count > 2) {
					
					graphDataNotLoaded = false;
					
					for(int j = 0; j < serie.serie.Count; j++) {
						if(serie.serie[j].y > yMax) {
							yMax = serie.serie[j].y;
						}
						else if(serie.serie[j].y < yMin) {
							yMin = serie.serie[j].y;
						}
					}

					// New series are added only on a rebuild. Otherwise the series at the same
					// index is reused, which relies on the statistics keeping their order between
					// redraws.
					if(deleteSeries) {
						seriesGroupBar = axisGraphHandler.addSeries();
						seriesGroupBar.seriesName = serie.dataName;
						seriesGroupBar.pointColor = serie.pointColor;
						seriesGroupBar.lineColor = serie.lineColor;
						seriesGroupBar.pointWidthHeight = 15;
						seriesGroupBar.lineScale = 1.3f;
						seriesGroupBar.pointPrefab = serie.symbol;
					}
					else if(i < axisGraphHandler.lineSeries.Count){
						seriesGroupBar = axisGraphHandler.lineSeries[i].GetComponent<WMG_Series>();
					}
					if(seriesGroupBar != null) {
						seriesGroupBar.pointValues.SetList(serie.serie);
					}
					else {
						graphDataNotLoaded = false;
					}
				}

			}

			if(graphDataNotLoaded) {
				SetMessageDisplayText(LocalizationManager.GetLocalizedValue("GraphContainerUI.cs.key.17"));
			} 
			else {
				DisableMessageDisplay();
			}

			SetYAxis(yMin, yMax);
			

			axisGraphHandler.xAxis.AxisMinValue = 0;
			// Point x values run from 0 to label count - 1.
			axisGraphHandler.xAxis.AxisMaxValue = tempXAxisLabels.Count - 1;
			SetGraphAsLoaded(graphDataNotLoaded);
		}
		else {
			SetMessageDisplayText(LocalizationManager.GetLocalizedValue("GraphContainerUI.cs.key.18"));
		}
	}

	/// <summary>
	/// For percentages the axis tops out at 100 with 6 ticks. From 100000 upward the top is the
	/// next power of ten, so 250000 gives log10 ≈ 5.4, ceiling 6, a top of 1000000 and 11 ticks.
	/// Below 10 the top is fixed at 10.
	/// </summary>
	void SetYAxis(float yMin, float yMax) {
		float tickValue = 1.0f;
		if(isPercentage) {
			axisGraphHandler.yAxis.AxisMaxValue = 100f;
			axisGraphHandler.yAxis.AxisMinValue = yMin;
			axisGraphHandler.yAxis.AxisNumTicks = 6;
			return;
		}
		else if(yMax >= 100000f) {
			int power = Utils.RoundToIntLikeANormalPerson((float)System.Math.Ceiling(System.Math.Log10(yMax)));
			tickValue = Mathf.Pow(10f, power);
			axisGraphHandler.yAxis.AxisMaxValue = tickValue;
			axisGraphHandler.yAxis.AxisMinValue = yMin;
			axisGraphHandler.yAxis.AxisNumTicks = 11;
			return;
		}
		else if(yMax >= 10000f) {
			tickValue = 10000f;
		}			
		else if(yMax >= 1000f) {
			tickValue = 1000f;
		}			
		else if(yMax >= 100f) {
			tickValue = 100f;
		}		
		else if(yMax >= 10f) {
			tickValue = 10f;
		}
		else {
			axisGraphHandler.yAxis.AxisMaxValue = 10f;
			axisGraphHandler.yAxis.AxisMinValue = yMin;
			axisGraphHandler.yAxis.AxisNumTicks = 6;
			return;
		}

		// The top is yMax plus one step, snapped to the step by the utility. The tick count puts a
		// tick on each multiple, so a top of 3000 with step 1000 gives 4 ticks.
		axisGraphHandler.yAxis.AxisMaxValue = Utils.RoundToNearestGivenNumber(yMax + tickValue, tickValue);
		axisGraphHandler.yAxis.AxisMinValue = yMin;
		axisGraphHandler.yAxis.AxisNumTicks = (int)(axisGraphHandler.yAxis.AxisMaxValue / tickValue) + 1;
	}

	string GetAxisGraphTooltipLabel(WMG_Series series, WMG_Node node){
		Vector2 nodeValue = series.getNodeValue(node);
		// The node's x minus one indexes the label list, clamped so the lookup stays in range.
		string label = Mathf.RoundToInt(nodeValue.y).ToString("N0") + " " + statisticValueTypeLabel + LocalizationManager.GetLocalizedValue("GraphContainerUI.cs.key.21") + tempXAxisLabels[Utils.Clamp((int)nodeValue.x - 1, 0, tempXAxisLabels.Count - 1)];
		// The series name is prefixed only when several statistics share the graph.
		return currentStatisticTypes.Length > 1 ? series.seriesName + ": " + label : label;
	}

	public void DeleteAllAxisGraphSeries() {
		if(axisGraphHandler != null) {
			
			int count = axisGraphHandler.lineSeries.Count;

			if(count > 0) {
				// Deletes from the last index down so earlier indices stay valid. Failures on
				// single deletions are swallowed so the loop goes on.
				for(int i = count; i > 0; i--) {
					try {
						axisGraphHandler.deleteSeriesAt(i - 1);
					}
					catch {
					}
				}
			}
		}
	}

	public void SetAxisGraph(Enums.StatisticType[] currentStatisticTypes, string YAxisTitle, string XAxisTitle) {
			this.currentStatisticTypes = currentStatisticTypes;
			statisticValueTypeLabel = YAxisTitle.ToLower();
			axisGraphHandler.useGroups = true;
			yLabel.text = YAxisTitle;
			yLabel.color = graphLabelsColor;
			axisGraphHandler.yAxis.AxisLabelColor = graphLabelsColor;
			xLabel.text = XAxisTitle;
			xLabel.color = graphLabelsColor;
			axisGraphHandler.xAxis.AxisLabelColor = graphLabelsColor;
			

			// A true argument forces the first draw to build series from scratch.
			UpdateAxisGraph(true);
			// Replaces the labeler only when the tooltip already has one.
			if(axisGraphHandler.theTooltip?.tooltipLabeler != null) {
				axisGraphHandler.theTooltip.tooltipLabeler = GetAxisGraphTooltipLabel;
			}
			
	}

	void SetGraphAsLoaded(bool dataNotFound) {

		// Runs only on the first successful load after Initialize or UnloadGraph, which turns the
		// graph object on.
		if(!graphLoaded) {
			if(!dataNotFound) {
				DisableMessageDisplay();
			}
			graph.gameObject.SetActive(true);
			graphLoaded = true;
		}
	}

	void SetTimeUnitSetting(int value) {

			timeUnitDropdownLabel.text = LocalizationManager.GetLocalizedValue("GraphContainerUI.cs.key.30") + ": " + timeUnitDropdown.options[value].text;
		// Each case maps a dropdown index, in the order the options were added in Initialize, to
		// minute steps. Indices 2 and 3 also fix the tick count at 26, while 0 and 1 keep the
		// current count.
		if(value == 0) {
			timeUnit = Enums.TimeUnit.Minute;
			timeUnitInterval = 10;
		}
		else if(value == 1) {
			timeUnit = Enums.TimeUnit.Minute;
			timeUnitInterval = 30;
		}
		else if(value == 2) {
			timeUnit = Enums.TimeUnit.Minute;
			timeUnitInterval = 60;
			nbrOfXAxisTicks = 26;
		} 
		else if(value == 3) {
			timeUnit = Enums.TimeUnit.Minute;
			timeUnitInterval = 120;
			nbrOfXAxisTicks = 26;
		} 

		// Redraws at once only if a graph is shown, and resets the counter so throttling restarts
		// for the new interval.
		if(graphLoaded) {
			UpdateAxisGraph(graphDataNotLoaded);
			updateCounter = 0;
		}
	}

	void SetContainerAsDisplayable() {

		Utils.AttemptEnableDisableGameObject(graph.gameObject, true);
		DisableMessageDisplay();
	}

	void SetContainerAsUndisplayable() {
		// Set so the next successful redraw rebuilds the series deleted below.
		graphDataNotLoaded = true;

		SetMessageDisplayText(LocalizationManager.GetLocalizedValue("GraphContainerUI.cs.key.32"));
		Utils.AttemptEnableDisableGameObject(graph.gameObject, false);
		DeleteAllAxisGraphSeries();
	}

	public void UnloadGraph(string message) {
		DeleteAllAxisGraphSeries();
		if(axisGraphHandler != null) {
			yLabel.text = "";
			xLabel.text = "";
			axisGraphHandler.xAxis.axisLabels.SetList(new List<string>());
		}
		// Clearing the flag stops interval changes from redrawing and lets SetGraphAsLoaded turn
		// the graph on again later.
		graphLoaded = false;
		SetMessageDisplayText(message);
	}

	public void SetMessageDisplayText(string message) {
		
		messageText.text = message;
		Utils.AttemptEnableDisableGameObject(messageDisplay.gameObject, true);
	}

	void DisableMessageDisplay() {

		Utils.AttemptEnableDisableGameObject(messageDisplay.gameObject, false);
		messageText.text = "";
	}
}
