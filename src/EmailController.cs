/*
 * Runs the player's in-game mailbox: it builds localized messages, queues them with a future send
 * time, and later delivers them to the inbox. A coroutine waits for save data to finish loading,
 * caches the player's name, airport and address, queues the one-time introductory messages, then
 * polls the queue at random intervals of real time and delivers each message whose send time has
 * passed. Other game systems call the public Generate methods to queue reports, warnings and
 * offers, and the inbox code moves messages between folders or deletes them. A daily time callback
 * purges old trashed mail, and the whole EmailData object is handed over to or taken back from the
 * save system.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;
using UnityEngine;
using TMPro;
using SerializableData;

/// <summary>
/// One instance per scene through Singleton, and registered with TimeController as a day observer
/// so NotifyDayHasPassed runs on each in-game day change.
/// </summary>
public class EmailController : Singleton<EmailController>, IObserverDaysTime
{
    /// <summary>
    /// Holds every message, whether queued or delivered, plus the one-time flags for the
    /// introductory messages; this whole object is what gets saved and restored, so those flags
    /// survive across sessions.
    /// </summary>
    [SerializeField]
    private EmailData emailData = new EmailData();

    /// <summary>
    /// Player's full name, filled by SetLocalEmailAddress and used to greet the player in report
    /// bodies; it stays null until the delivery coroutine has run that step.
    /// </summary>
    private string CEOName;

    /// <summary>
    /// Player's airport name, cached by SetLocalEmailAddress and used in subjects, bodies and
    /// report signatures.
    /// </summary>
    private string airportName;

    /// <summary>
    /// Address written into the `to` field of every queued message; messages queued before
    /// SetLocalEmailAddress runs get a null recipient.
    /// </summary>
    private string CEOEmailAddress;

    /// <summary>
    /// Reusable scratch list for EmptyTrash, cleared at the start of each call rather than
    /// reallocated.
    /// </summary>
    private List<EmailModel> tempEmailList = new List<EmailModel>();

    /// <summary>
    /// Entry point that must run once before the mailbox works: it makes sure the list exists,
    /// hooks up daily callbacks and starts delivery.
    /// </summary>
    public void InitializeEmailSystem()
    {
        // Restored save data may have no list; every loop below reads allEmails.Count, so it has
        // to be non-null.
        if (emailData.allEmails == null)
        {
            emailData.allEmails = new List<EmailModel>();
        }
        
        // Registers for NotifyDayHasPassed, which removes trashed mail older than six days.
        TimeController.Instance.Subscribe(this);
        // Delivery runs in a coroutine so it can wait for loading without blocking and then poll
        // indefinitely.
        StartCoroutine(UpdateEmailSystem());
    }

    /// <summary>
    /// Delivery loop. Setup happens once after loading, then each pass delivers every due message
    /// and sleeps a random 15 to 30 seconds of real time, so delivery can lag behind the scheduled
    /// game time by up to one wait.
    /// </summary>
    private IEnumerator UpdateEmailSystem()
    {
        // Player profile and restored emailData are only reliable once loading completes, so
        // nothing below may run earlier.
        while (!SaveLoadGameDataController.loadComplete)
        {
            yield return null;
        }

        // Must come before the introductory messages, because AddEmailToSendQueue copies
        // CEOEmailAddress into each message.
        SetLocalEmailAddress();

        // Safe to call on every load: each introductory message is guarded by a saved flag, so
        // only missing ones are queued.
        AttemptGenerateIntroductoryEmails();

        // Collects whether anything was delivered in this pass, so the sound plays at most once
        // however many messages arrive together.
        bool hasSentEmail = false;

        while (true)
        {
            DateTime currentDateTime = TimeController.Instance.GetCurrentContinuousTime();
            WorldTime currentWorldTime = TimeController.Instance.GetCurrentWorldTime();

            // Index loop over the live list; delivery only changes fields and never adds or
            // removes entries, so the indices stay valid.
            for (int i = 0; i < emailData.allEmails.Count; i++)
            {
                EmailModel email = emailData.allEmails[i];
                // Delivered messages are skipped, so no message is delivered twice.
                if (!email.isSent)
                {
                    // Due when the send time is at or before now. Example: send time 10:00 and
                    // current time 10:05 gives -5 minutes, which is ≤ 0, so the message is
                    // delivered in this pass.
                    if (email.sendContinuousDateTime.Subtract(currentDateTime).TotalMinutes <= 0)
                    {
                        SendEmailToInbox(emailData.allEmails[i], currentWorldTime);
                        hasSentEmail = true;
                    }
                }
            }

            // The sound only plays after the game has launched, so messages delivered during
            // startup arrive silently.
            if (hasSentEmail && GameController.Instance.gameLaunched)
            {
                AudioController.Instance.PlayAudio(Enums.AudioClip.NewEmail);
            }

            // Reset so the next pass only plays the sound for messages it delivered itself.
            hasSentEmail = false;
            // Waits in real seconds, not game time, so faster game speeds do not make polling more
            // frequent.
            yield return new WaitForSeconds(Utils.RandomRangeI(15, 30));
        }
    }

    /// <summary>
    /// Adds a message to the saved list addressed to the player. With sendImediately true it is
    /// delivered right away and marked sent, so the polling loop never picks it up and never plays
    /// the new-mail sound for it.
    /// </summary>
    public void AddEmailToSendQueue(EmailModel email, bool sendImediately = false)
    {
        // The recipient is always overwritten here, so callers never need to set `to`.
        email.to = CEOEmailAddress;
        emailData.AddEmail(email);

        // When false, delivery waits for the polling loop to find the message's send time in the
        // past.
        if (sendImediately)
        {
            SendEmailToInbox(email, TimeController.Instance.GetCurrentWorldTime());
        }
    }

    /// <summary>
    /// Marks a message delivered, files it in the inbox and raises a clickable notification that
    /// opens the management inbox.
    /// </summary>
    private void SendEmailToInbox(EmailModel email, WorldTime currentWorldTime)
    {
        email.folder = Enums.EmailFolder.Inbox;
        // Records the game-world time of delivery. This is separate from sendContinuousDateTime,
        // which stays at the scheduled time.
        email.sentWorldTime = currentWorldTime;
        // Once set, this stops the polling loop from delivering the message again and lets
        // GetNbrOfUnreadEmails count it.
        email.isSent = true;

        // The notification text is a localized prefix followed by the subject.
        NotificationController.Instance.SpawnNotification(Enums.NotificationType.NewEmail, Vector3.zero, false, null, text: LocalizationManager.GetLocalizedValue("EmailController.cs.key.40") + email.subject, onClickAction: Enums.NotificationOnClickAction.OpenManagementInbox);
    }

    /// <summary>
    /// Restoring from trash clears isTrashed together with the folder, which takes the message out
    /// of the daily purge in NotifyDayHasPassed.
    /// </summary>
    public void InboxEmail(EmailModel email)
    {
        email.isTrashed = false;
        email.folder = Enums.EmailFolder.Inbox;
    }

    /// <summary>
    /// Moves a message to Saved and clears isTrashed, so saved messages are never purged by age.
    /// </summary>
    public void SaveEmail(EmailModel email)
    {
        email.isTrashed = false;
        email.folder = Enums.EmailFolder.Saved;
    }

    /// <summary>
    /// Sets both the folder and isTrashed. The daily purge checks isTrashed, while EmptyTrash
    /// checks the folder, so the two must stay in step.
    /// </summary>
    public void TrashEmail(EmailModel email)
    {
        email.isTrashed = true;
        email.folder = Enums.EmailFolder.Trash;
    }

    /// <summary>
    /// Removes a message permanently and plays the delete sound on every call.
    /// </summary>
    public void DeleteEmail(EmailModel email)
    {
        // List.Remove drops the first entry equal to the argument and does nothing if none is
        // found.
        emailData.allEmails.Remove(email);
        // Called once per message, so EmptyTrash plays this sound once for each trashed message.
        AudioController.Instance.PlayAudio(Enums.AudioClip.DeleteEmail);
    }

    /// <summary>
    /// Deletes every message in the Trash folder. Matches are gathered first and deleted second,
    /// because removing while walking forward over allEmails shifts later items down and skips
    /// some. Example: trash at indices 1 and 2, removing index 1 moves the other to index 1, and a
    /// loop at i = 2 would miss it.
    /// </summary>
    public void EmptyTrash()
    {
        // Clears anything left from a previous call, so only current trash is deleted.
        tempEmailList.Clear();

        // Selects by folder, not by isTrashed.
        for (int i = 0; i < emailData.allEmails.Count; i++)
        {
            if (emailData.allEmails[i].folder == Enums.EmailFolder.Trash)
            {
                tempEmailList.Add(emailData.allEmails[i]);
            }
        }

        // Deletion goes through DeleteEmail so each removal plays the delete sound.
        for (int i = 0; i < tempEmailList.Count; i++)
        {
            DeleteEmail(tempEmailList[i]);
        }
    }

    /// <summary>
    /// Queues each one-time introductory message whose saved flag is still false, then sets that
    /// flag. Because the flags live in emailData, each message is queued only once per save even
    /// though this runs on every load.
    /// </summary>
    public void AttemptGenerateIntroductoryEmails()
    {
        // The welcome message uses a zero delay, so the first polling pass after load delivers it.
        if (!emailData.hasGeneratedWelcomeMail)
        {
            EmailModel email = new EmailModel(0)
            {
                subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.11"),
                from = GenerateCustomEmailAddress("Mayor Gregor Fonsworth", "gregor.fonsworth", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
                message1 = LocalizationManager.GetLocalizedValue("SceneMessagePanelUI.cs.key.0") + LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.13", GameSettingManager.ToggleManagementPanel.ToString(), GameSettingManager.ToggleFrontTutorialPanel.ToString()),
                signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.27")
            };
            // Uses the recipient address set by SetLocalEmailAddress just before this method is
            // called.
            AddEmailToSendQueue(email);

            // The flag is set right after queuing. The message and the flag are saved together, so
            // a reload neither repeats nor loses it.
            emailData.hasGeneratedWelcomeMail = true;
        }

        if (!emailData.hasGeneratedAirportContestIntroMail)
        {
            // The constructor's minutesDelay argument spaces the introductory messages out, at 45
            // minutes here and 360 for the next one.
            EmailModel email = new EmailModel(minutesDelay: 45)
            {
                subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.3"),
                from = GenerateCustomEmailAddress("Anita Bath", "anita.bath1", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
                message1 = LocalizationManager.GetLocalizedValue("EmailController.cs.key.0"),
                signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.1")
            };
            AddEmailToSendQueue(email);

            emailData.hasGeneratedAirportContestIntroMail = true;
        }

        if (!emailData.hasGeneratedPerformanceReportsIntoMail)
        {
            // The sender address here is built from a fixed first and last name through
            // GenerateEmailAddressFromName, not from a custom template.
            EmailModel email = new EmailModel(minutesDelay: 360)
            {
                subject = LocalizationManager.GetLocalizedValue(LocalizationManager.GetLocalizedValue("EmailController.cs.key.15")),
                from = GenerateEmailAddressFromName("Alejandro", "Tinto", "accentofinance", "com"),
                message1 = LocalizationManager.GetLocalizedValue(LocalizationManager.GetLocalizedValue("EmailController.cs.key.16")),
                signature = LocalizationManager.GetLocalizedValue(LocalizationManager.GetLocalizedValue("EmailController.cs.key.17"))
            };
            AddEmailToSendQueue(email);

            emailData.hasGeneratedPerformanceReportsIntoMail = true;
        }

        if (!ProgressionManager.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.CommercialLicense))
        {
            ProgressionEmailModel email = new ProgressionEmailModel(Enums.SpecificProjectType.CommercialLicense)
            {
                subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.18"),
                from = GenerateCustomEmailAddress("Clara De Fault", "clara.de-fault", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
                message1 = LocalizationManager.GetLocalizedValue("EmailController.cs.key.19"),
                signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.20")
            };
        }

        if (!ProgressionManager.Instance.GetProjectCompletionStatus(Enums.SpecificProjectType.EmergencyUnits))
        {
            ProgressionEmailModel email = new ProgressionEmailModel(Enums.SpecificProjectType.EmergencyUnits)
            {
                subject = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.149", LocalizationManager.GetGenericKeyFromEnum(Enums.IncidentType.Unspecified)),
                from = GenerateCustomEmailAddress("Maren Tollefsen", "maren.tollefsen", "Cohesion Consulting", ".com"),
                message1 = LocalizationManager.GetLocalizedValue("EmailController.cs.key.152"),
                signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.20")
            };
        }
    }

    /// <summary>
    /// Builds a daily report addressed to the player, either Economy or Operations, from an
    /// executive chosen by type. The body is assembled in one StringBuilder that starts with a
    /// greeting, then a block of figures, then a closing paragraph picked from threshold bands. The
    /// result goes through AddEmailToSendQueue. Report types other than these two get only the
    /// greeting.
    /// </summary>
    public void GeneratePerformanceReport(Enums.PerformanceReportType reportType)
    {
        // The random delay passed here is later replaced by the explicit send time set at the end
        // of the method.
        EmailModel email = new EmailModel(Utils.RandomRangeI(2, 10));
        // The Economy report comes from the CFO. Every other report type comes from the COO, even
        // though the local variable below is named CFO.
        Enums.EmployeeType employeeType = reportType == Enums.PerformanceReportType.Economy ? Enums.EmployeeType.CFO : Enums.EmployeeType.COO;
        EmployeeModel CFO = AirportController.Instance.GetExecutiveByType(employeeType).EmployeeModel;
        // The sender's address uses the airport name as its location, so it matches the player's
        // own domain.
        email.from = GenerateEmailAddressFromName(CFO.firstName, CFO.lastName, GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.airportName, "com");

        // The current day and year go into the subject lines of both report types.
        WorldTime worldTime = TimeController.Instance.GetCurrentWorldTime();

        StringBuilder sb = new StringBuilder();
        // Greeting plus the cached CEOName; this is empty until SetLocalEmailAddress has run.
        sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.14") + CEOName + ",");
        sb.AppendLine();
        sb.AppendLine();

        switch (reportType)
        {
            case Enums.PerformanceReportType.Economy:
                // Reads the previous day's economy snapshot, so the figures cover a completed day.
                Economy previousDayEconomy = EconomyController.Instance.DailyEconomyState.PreviousEconomy;
                float dailyBalance = previousDayEconomy.HourlyBalance;

                float dailyCashFlow = previousDayEconomy.HourlyCashFlow;

                email.subject = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.21", worldTime.day.ToString(), worldTime.year.ToString());

                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.22"));
                sb.AppendLine();

                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.23", Utils.GetCurrencyFormat(previousDayEconomy.HourlyIncome + previousDayEconomy.TotalOtherIncome, "C0")));
                sb.AppendLine();

                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.24", Utils.GetCurrencyFormat(previousDayEconomy.TotalAircraftInfraIncome, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.25", Utils.GetCurrencyFormat(previousDayEconomy.TotalAircraftConsumablesIncome, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.26", Utils.GetCurrencyFormat(previousDayEconomy.TotalPassengerIncome + previousDayEconomy.TotalParkingIncome, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.28", Utils.GetCurrencyFormat(previousDayEconomy.TotalFranchiseShopping, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.29", Utils.GetCurrencyFormat(previousDayEconomy.franchiseRent, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.30", Utils.GetCurrencyFormat(previousDayEconomy.TotalOtherIncome, "C0")));
                sb.AppendLine();

                // Expense figures are negated so costs show as negative amounts. Example:
                // HourlyExpenses 8,000 plus TotalOtherCost 2,000 is printed as -10,000 in C0
                // currency format, with no decimals.
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.32", Utils.GetCurrencyFormat(-(previousDayEconomy.HourlyExpenses + previousDayEconomy.TotalOtherCost), "C0")));
                sb.AppendLine();

                // Each cost line is negated in the same way as the expense total above.
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.39", Utils.GetCurrencyFormat(-previousDayEconomy.construction, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.42", Utils.GetCurrencyFormat(-previousDayEconomy.TotalOperationsExpenses, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.44", Utils.GetCurrencyFormat(-previousDayEconomy.TotalSuppliersCost, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.45", Utils.GetCurrencyFormat(-previousDayEconomy.TotalEmployeeExpenses, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.46", Utils.GetCurrencyFormat(-previousDayEconomy.TotalServiceVehicleExpenses, "C0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.47", Utils.GetCurrencyFormat(-(previousDayEconomy.TotalAdministrativeCost + previousDayEconomy.TotalOtherCost - previousDayEconomy.construction - previousDayEconomy.TotalSuppliersCost), "C0")));

                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.48", Utils.GetCurrencyFormat(previousDayEconomy.HourlyCashFlow, "C0")));
                sb.AppendLine();

                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.61", Utils.GetCurrencyFormat(dailyBalance, "C0")));

                sb.AppendLine();

                // Cash-flow comment bands: above 150,000; above 0 up to 150,000; approximately 0;
                // above -500,000; and -500,000 or less. Example: -200,000 is not positive and not
                // near zero but is greater than -500,000, so it gets key 53.
                if (dailyCashFlow > 0)
                {
                    if (dailyCashFlow > 150000)
                    {
                        sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.49"));
                    }
                    else
                    {
                        sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.50"));
                    }
                }
                else if (Mathf.Approximately(dailyCashFlow, 0f))
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.51"));
                }
                else if (dailyCashFlow > -500000)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.53"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.52"));
                }

                // An extra sentence is added only when the day's cash flow is positive but the
                // balance is still negative.
                if (dailyBalance < 0 && dailyCashFlow > 0)
                {
                    sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.62"));
                }

                // Funds use the current total from economyData, not the previous day's snapshot.
                float totalAmount = EconomyController.Instance.economyData.funds;

                // Funds bands: above 2,000,000; above 25,000; above 0; above -25,000; otherwise
                // the last sentence. Exactly 0 fails `> 0` but passes `> -25000`, so it gets key
                // 57.
                if (totalAmount > 25000)
                {
                    if (totalAmount > 2000000)
                    {
                        sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.54"));
                    }
                    else
                    {
                        sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.55"));
                    }
                }
                else if (totalAmount > 0)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.56"));
                }
                else if (totalAmount > -25000)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.57"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.58"));
                }

                break;
            case Enums.PerformanceReportType.Operations:
                // All operations figures come from one aggregate built by GetCalculatedData(24);
                // every value below is read from this single object.
                HistoricalStatisticData statisticData = StatisticsRepository.Instance.GetStatisticData().GetCalculatedData(24);

                int nbrOfStructuresBuilt = statisticData.nbrOfStructuresBuilt;
                int nbrOfItemsBuilt = statisticData.nbrOfItemsBuilt;
                int nbrOfObjectsDemolished = statisticData.nbrOfObjectsDemolished;

                int nbrOfFlightsHandled = statisticData.NbrOfFlightsHandled;
                int nbrOfGAFlightsHandled = statisticData.nbrOfGAFlightsHandled;
                int nbrOfCommercialFlightsHandled = statisticData.nbrOfCommercialFlightsHandled;
                int nbrOfSmallAircraftHandled = statisticData.nbrOfSmallAircraftHandled;
                int nbrOfMediumAircraftHandled = statisticData.nbrOfMediumAircraftHandled;
                int nbrOfLargeAircraftHandled = statisticData.nbrOfLargeAircraftHandled;

                int nbrOfAircraftRefueled = statisticData.nbrOfAircrafRefueled;
                int nbrOfAircraftCatered = statisticData.nbrOfAircraftCatered;
                int nbrOfAircraftCleaned = statisticData.nbrOfAircraftCleaned;
                int nbrOfAircraftDeiced = statisticData.nbrOfAircraftDeiced;

                int nbrOfPassengersHandled = statisticData.nbrOfPassengersHandled;
                int nbrOfPassengerTransactionsMade = statisticData.nbrOfPassengerTransactionsMade;

                int nbrOfBaggageCheckedIn = statisticData.nbrOfBaggageHandled;
                int nbrOfBaggageCorrectlyScanned = statisticData.nbrOfBaggageCorrectlyScanned;
                int nbrOfBaggageIncorrectlyScanned = statisticData.nbrOfBaggageIncorrectlyScanned;
                int nbrOfBaggageCorrectlyDestroyed = statisticData.nbrOfBaggageCorrectlyDestroyed;
                int nbrOfBaggageIncorrectlyDestroyed = statisticData.nbrOfBaggageIncorrectlyDestroyed;

                int nbrOfEmployeeJobTasksExecuted = statisticData.nbrOfEmployeeJobTasksExecuted;
                int nbrOfVehicleJobTasksExecuted = statisticData.nbrOfVehicleJobTasksExecuted;
                float averageStress = statisticData.averageEmployeeStress;
                float averageSkill = statisticData.averageEmployeeSkill;

                int nbrOfPassengerIncidentsOccured = statisticData.nbrOfPassengerIncidentsOccurred;
                int nbrOfAircraftIncidentsOccured = statisticData.nbrOfAircrafIncidentOccurred;

                float currentGARating = statisticData.currentGARating;
                float averageGARating = statisticData.averageGARating;

                float currentAirlineRating = statisticData.currentAirlineRating;
                float averageAirlineRating = statisticData.averageAirlineRating;

                float currentPassengerRating = statisticData.currentPassengerRating;
                float averagePassengerRating = statisticData.averagePassengerRating;

                float currentSecurityRating = statisticData.currentSecurityRating;
                float averageSecurityRating = statisticData.averageSecurityRating;

                float currentAirportRating = statisticData.currentAirportRating;
                float averageAirportRating = statisticData.averageAirportRating;

                WeatherData recordHighestWeather = statisticData.weather;
                WeatherData averageWeather = WeatherController.Instance.GetCurrentWeatherDay().averageWeatherDayData;

                email.subject = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.59", worldTime.day.ToString(), worldTime.year.ToString());
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.60"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.63", nbrOfPassengersHandled.ToString(), nbrOfBaggageCheckedIn.ToString(), nbrOfFlightsHandled.ToString(), nbrOfGAFlightsHandled.ToString(), nbrOfCommercialFlightsHandled.ToString(), currentAirportRating.ToString("F0"), averageAirportRating.ToString("F0")));
                sb.AppendLine();

                // The record-weather paragraph is left out when the aggregate has no weather
                // entry.
                if (recordHighestWeather != null)
                {
                    sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.64"));
                    sb.AppendLine();
                    sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.65", LocalizationManager.GetGenericKeyFromEnum(recordHighestWeather.weatherState).ToString().ToLower(), recordHighestWeather.TemperatureString, recordHighestWeather.WindSpeedKnotsString, recordHighestWeather.PrecipitationAmountString));
                    sb.AppendLine();
                }

                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.66"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.67", nbrOfFlightsHandled.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.68", nbrOfSmallAircraftHandled.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.69", nbrOfMediumAircraftHandled.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.70", nbrOfLargeAircraftHandled.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.71", nbrOfAircraftRefueled.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.72", nbrOfAircraftCatered.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.73", nbrOfAircraftCleaned.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.74", nbrOfAircraftDeiced.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.75", currentGARating.ToString("F0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.76", averageGARating.ToString("F0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.77", currentAirlineRating.ToString("F0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.78", averageAirlineRating.ToString("F0")));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.79"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.80", nbrOfPassengersHandled.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.81", nbrOfPassengerTransactionsMade.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.82", currentPassengerRating.ToString("F0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.83", averagePassengerRating.ToString("F0")));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.84"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.85", nbrOfBaggageCheckedIn.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.86", nbrOfBaggageCorrectlyScanned.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.87", nbrOfBaggageIncorrectlyScanned.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.88", nbrOfBaggageCorrectlyDestroyed.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.89", nbrOfBaggageIncorrectlyDestroyed.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.90"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.91", nbrOfEmployeeJobTasksExecuted.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.92", nbrOfVehicleJobTasksExecuted.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.93", averageStress.ToString("F0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.94", averageSkill.ToString("F0")));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.95"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.96", nbrOfPassengerIncidentsOccured.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.97", nbrOfAircraftIncidentsOccured.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.98", currentSecurityRating.ToString("F0")));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.99", averageSecurityRating.ToString("F0")));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.100"));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.101", nbrOfStructuresBuilt.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.102", nbrOfItemsBuilt.ToString()));
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.103", nbrOfObjectsDemolished.ToString()));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.104"));
                sb.AppendLine();
                // The average weather comes from the current weather day, unlike the record entry,
                // which comes from the statistics aggregate.
                sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.105", LocalizationManager.GetGenericKeyFromEnum(averageWeather.weatherState).ToString().ToLower(), averageWeather.TemperatureString, averageWeather.WindSpeedKnotsString, averageWeather.PrecipitationAmountString));
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.106"));
                sb.AppendLine();

                // Airport rating
                float averageRating = AirportRatingManager.Instance.GetRating(Enums.RatingType.AverageAirportRating);

                // Closing paragraph, built with Append so its sentences run together. Rating bands
                // are checked from highest to lowest and the first match wins. Example: 0.8 fails
                // 0.95 and passes 0.75, so it gets key 108; anything below 0.1 gets key 112.
                if (averageRating >= 0.95f)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.107"));
                }
                else if (averageRating >= 0.75f)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.108"));
                }
                else if (averageRating >= 0.5f)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.109"));
                }
                else if (averageRating >= 0.25f)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.110"));
                }
                else if (averageRating >= 0.1f)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.111"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.112"));
                }

                // Compares the statistics average with the live average from AirportRatingManager
                // to pick one of two follow-up sentences.
                if (averageAirportRating < averageRating)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.113"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.114"));
                }

                // Passenger count

                if (nbrOfPassengersHandled >= 10000)
                {
                    // Passenger bands are checked from highest to lowest: 10,000, 5,000, 2,500,
                    // 500, then everything below. Example: 3,000 passes 2,500 and gets key 117.
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.115"));
                }
                else if (nbrOfPassengersHandled >= 5000)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.116"));
                }
                else if (nbrOfPassengersHandled >= 2500)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.117"));
                }
                else if (nbrOfPassengersHandled >= 500)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.118"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.119"));
                }

                // Passenger Incidents

                sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.130"));

                // The top band is strictly greater than 500 while the others are inclusive.
                // Example: exactly 500 incidents falls to the ≥ 250 band, key 121; 49 falls to key
                // 123.
                if (nbrOfPassengerIncidentsOccured > 500)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.120"));
                }
                else if (nbrOfPassengerIncidentsOccured >= 250)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.121"));
                }
                else if (nbrOfPassengerIncidentsOccured >= 50)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.122"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.123"));
                }

                // Aircraft incidents

                sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.124"));

                // Same bands as passenger incidents: more than 500, at least 250, at least 50,
                // otherwise the last sentence.
                if (nbrOfAircraftIncidentsOccured > 500)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.125"));
                }
                else if (nbrOfAircraftIncidentsOccured >= 250)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.126"));
                }
                else if (nbrOfAircraftIncidentsOccured >= 50)
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.127"));
                }
                else
                {
                    sb.Append(LocalizationManager.GetLocalizedValue("EmailController.cs.key.128"));
                }

                // Two line breaks end the run-on closing paragraph before the sign-off line.
                sb.AppendLine();
                sb.AppendLine();
                sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.129"));

                break;
        }

        // Both report types end here; whichever branch ran has also already set the subject.
        email.message1 = sb.ToString();
        // Signature format: a "// " prefix, the executive's full name, the bolded employee type
        // name, and the airport name.
        email.signature = "// " + CFO.FullName + " | " + Utils.ToBold(employeeType.ToString()) + " - " + airportName;
        // Sets the send time directly to now plus a random number of minutes between 0 and 10.
        email.sendContinuousDateTime = TimeController.Instance.GetCurrentContinuousTime().AddMinutes(Utils.RandomRangeI(0f, 10f));

        AddEmailToSendQueue(email);
    }

    public void GenerateSecurityWarning()
    {
        // 12 * 60 is a 720-minute delay, so the warning arrives about twelve game hours later; the
        // current average airport rating is put into the body with no decimals.
        EmailModel email = new EmailModel(12 * 60)
        {
            subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.131"),
            from = GenerateCustomEmailAddress("Clara De Fault", "clara.de-fault", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
            message1 = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.132", CEOName, AirportRatingManager.Instance.GetRating(Enums.RatingType.AverageAirportRating).ToString("F0")),
            signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.20")
        };
        AddEmailToSendQueue(email);
    }

    public void GenerateSecurityFineReport(float fineAmount, bool commercialLicensesRevoked)
    {
        // The body is one localized template followed by one of two sentences chosen by
        // commercialLicensesRevoked; the airport name fills two slots in the template.
        EmailModel email = new EmailModel(12 * 60)
        {
            subject = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.133", airportName),
            from = GenerateCustomEmailAddress("Clara De Fault", "clara.de-fault", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
            message1 = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.134", CEOName, airportName, Utils.GetCurrencyFormat(fineAmount, "C0"), airportName) +
            (commercialLicensesRevoked ? LocalizationManager.GetLocalizedValue("EmailController.cs.key.135") : LocalizationManager.GetLocalizedValue("EmailController.cs.key.136")),
            signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.20")
        };
        AddEmailToSendQueue(email);
    }

    /// <summary>
    /// Sends a message for a single incident. For Occurred incidents only the two cargo and
    /// de-icing types produce a message, and Active incidents always get a grading message. Other
    /// types and states queue nothing.
    /// </summary>
    public void GenerateSpecificSecurityIncidentReport(Incident incident, float fineAmount)
    {
        EmailModel email;
        // The branch is chosen by the incident's state first and by its type second.
        if (incident.stateType == Enums.IncidentStateType.Occurred)
        {
            if (incident.type == Enums.IncidentType.AircraftCargoNotSecure)
            {
                // Both Occurred messages arrive after 720 minutes and include the fine in C0
                // format.
                email = new EmailModel(12 * 60)
                {
                    subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.137"),
                    from = GenerateCustomEmailAddress("Clara De Fault", "clara.de-fault", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
                    message1 = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.138", CEOName, airportName, Utils.GetCurrencyFormat(fineAmount, "C0")),
                    signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.20")
                };
                AddEmailToSendQueue(email);
            }
            else if (incident.type == Enums.IncidentType.AircraftNotDeiced)
            {
                email = new EmailModel(12 * 60)
                {
                    subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.157"),
                    from = GenerateCustomEmailAddress("Clara De Fault", "clara.de-fault", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, LocalizationManager.GetLocalizedValue("EmailController.cs.key.government-domain")),
                    message1 = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.158", CEOName, airportName, Utils.GetCurrencyFormat(fineAmount, "C0")),
                    signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.20")
                };
                AddEmailToSendQueue(email);
            }
        }
        else if (incident.stateType == Enums.IncidentStateType.Active)
        {
            // The grading message uses the player's profile name, airport name and IATA code
            // rather than the cached fields.
            PlayerSessionProfileData playerData = GameDataController.GetUpdatedPlayerSessionProfileData();
            // Both fine sentences switch on fineAmount > 0, so a fine of zero or less uses the
            // no-fine wording in both places.
            string fineMessage = fineAmount > 0 ? LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.155", Utils.GetCurrencyFormat(fineAmount, "C0")) : LocalizationManager.GetLocalizedValue("EmailController.cs.key.156");
            string fineMessage2 = fineAmount > 0 ? LocalizationManager.GetLocalizedValue("EmailController.cs.key.153") : LocalizationManager.GetLocalizedValue("EmailController.cs.key.154");

            // CompletionPercentage is a fraction: 0.734 prints as "73" through N0, is passed to
            // the grade lookup, and 1 - 0.734 = 0.266 chooses the lowercased offer label.
            email = new EmailModel(15)
            {
                subject = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.149", LocalizationManager.GetGenericKeyFromEnum(incident.type)),
                from = GenerateCustomEmailAddress("Maren Tollefsen", "maren.tollefsen", "Cohesion Consulting", ".com"),
                message1 = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.150", playerData.PlayerFullName, playerData.playerAirport.airportName, playerData.playerAirport.airportIATACode, (incident.CompletionPercentage * 100f).ToString("N0"), Singleton<IncidentController>.Instance.GetIncidentHandlingGrade(incident.CompletionPercentage).ToString(), SingletonNonDestroy<BusinessController>.Instance.GetOfferLabel(1f - incident.CompletionPercentage).ToLower(), fineMessage, fineMessage2),
                signature = LocalizationManager.GetLocalizedValue("EmailController.cs.key.151")
            };
            AddEmailToSendQueue(email);
        }
    }

    /// <summary>
    /// Announces a fixed 1,000,000 bonus, shown in C0 currency format in both the subject and the
    /// body.
    /// </summary>
    public void GenerateBonusEmail()
    {
        // The sender is a plain display name with no address part, unlike messages built with the
        // address helpers.
        EmailModel email = new EmailModel(0)
        {
            subject = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.139", Utils.GetCurrencyFormat(1000000, "C0")),
            from = "Mia Long",
            message1 = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.140", GameDataController.GetUpdatedPlayerSessionProfileData().playerAirport.city.cityName, Utils.GetCurrencyFormat(1000000, "C0")),
            message2 = LocalizationManager.GetLocalizedValue("EmailController.cs.key.141"),
            signature = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.142", "Mia Long ,")
        };
        // Delivered immediately, so it shows up at once with a notification but without the
        // polling loop's new-mail sound.
        AddEmailToSendQueue(email, true);
    }

    /// <summary>
    /// Lists the businesses up for negotiation, one name per line, followed by an outcome paragraph
    /// that differs for automatic and manual negotiation and includes the points value.
    /// </summary>
    public void GenerateNegotiationEmail(List<BusinessModel> negotiableBusinesses, bool autoNegotiation, int points)
    {
        // The header ends with "\n" so the first business name starts on its own line.
        StringBuilder sb = new StringBuilder(LocalizationManager.GetLocalizedValue("EmailController.cs.key.143") + "\n");

        // An empty list leaves only the header and the blank line that follows.
        for (int i = 0; i < negotiableBusinesses.Count; i++)
        {
            sb.AppendLine(negotiableBusinesses[i].businessName);
        }

        sb.AppendLine();

        // Chooses between the automatic and manual wording; both versions report the same points
        // value.
        if (autoNegotiation)
        {
            sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.144"));
            sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.145", points.ToString()));
        }
        else
        {
            sb.AppendLine(LocalizationManager.GetLocalizedValue("EmailController.cs.key.146"));
            sb.AppendLine(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.147", points.ToString()));
        }

        // The send time is set explicitly to eight hours after now, and the sender is the CFO's
        // full name with no address.
        EmailModel email = new EmailModel(0)
        {
            from = AirportController.Instance.GetExecutiveByType(Enums.EmployeeType.CFO).PersonModel.FullName,
            subject = LocalizationManager.GetLocalizedValue("EmailController.cs.key.148"),
            message1 = sb.ToString(),
            sendContinuousDateTime = TimeController.Instance.GetCurrentContinuousTime().AddHours(8)
        };
        
        AddEmailToSendQueue(email);
    }

    /// <summary>
    /// Caches the player's name, airport and address for later messages. Within this class it runs
    /// only from the delivery coroutine after loading, so profile changes made later are not picked
    /// up until the coroutine starts again.
    /// </summary>
    private void SetLocalEmailAddress()
    {
        PlayerSessionProfileData playerData = GameDataController.GetUpdatedPlayerSessionProfileData();
        CEOName = playerData.PlayerFullName;
        airportName = playerData.playerAirport.airportName;
        // The player's address is built the same way as an executive's, with the airport name as
        // location and "com" as domain.
        CEOEmailAddress = GenerateEmailAddressFromName(playerData.playerFirstName, playerData.playerLastName, playerData.playerAirport.airportName, "com");
    }

    /// <summary>
    /// Builds "Name address" from the localized generic-email template, or just the address when
    /// onlyEmail is true.
    /// </summary>
    public string GenerateCustomEmailAddress(string name, string address, string location, string domain, bool onlyEmail = false)
    {
        StringBuilder sb = new StringBuilder();
        // The display name keeps its original case and spacing; only the address part below is
        // normalized.
        if (!onlyEmail) { sb.Append(name); sb.Append(" "); }
        // The filled template is lowercased and all spaces are removed, so a location such as "New
        // Town" becomes "newtown" inside the address.
        sb.Append(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.generic-email", address, location, domain).ToLower().Replace(" ", ""));
        // Removes every < and > so only the bare address is left.
        if (onlyEmail) { sb.Replace(">", "").Replace("<", ""); }
        return sb.ToString();
    }

    /// <summary>
    /// Like GenerateCustomEmailAddress, but the local part comes from a localized first/last name
    /// pattern with spaces turned into dots. Example: a name part "First Last" gives the local part
    /// "first.last" once the address is lowercased.
    /// </summary>
    public string GenerateEmailAddressFromName(string firstname, string lastname, string location, string domain, bool onlyEmail = false)
    {
        StringBuilder sb = new StringBuilder();
        // The same formatted name is used both as the display name and, after the dot replacement,
        // as the address's local part.
        string namePart = LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.generic-name", firstname, lastname);

        if (!onlyEmail) { sb.Append(namePart) ; sb.Append(" "); }
        // Dots are inserted before the space-stripping step, so the name words stay separated in
        // the address.
        sb.Append(LocalizationManager.GetLocalizedValueVariables("EmailController.cs.key.generic-email", namePart.Replace(" ", "."), location, domain).ToLower().Replace(" ", ""));
        // When only the address is wanted, any angle brackets left from the template are removed.
        if (onlyEmail) { sb.Replace(">", "").Replace("<", ""); }
        return sb.ToString();
    }

    /// <summary>
    /// Returns the live list, not a copy, so callers that change it change the saved data.
    /// </summary>
    public List<EmailModel> GetAllEmails()
    {
        return emailData.allEmails;
    }

    /// <summary>
    /// Counts messages that are delivered, unread and in the Inbox; queued, saved and trashed
    /// messages are not counted.
    /// </summary>
    public int GetNbrOfUnreadEmails()
    {
        int count = 0;
        for (int i = 0; i < emailData.allEmails.Count; i++)
        {
            // Queued messages still waiting for their send time are skipped.
            if (!emailData.allEmails[i].isSent) { continue; }
            // Unread messages in Saved or Trash do not add to the count.
            if (!emailData.allEmails[i].isRead && emailData.allEmails[i].folder == Enums.EmailFolder.Inbox)
            {
                count++;
            }
        }

        return count;
    }

    // Observer pattern

    public void NotifyDayHasPassed()
    {
        // Walks backwards so RemoveAt only shifts entries already visited and none are skipped.
        for (int i = emailData.allEmails.Count - 1; i >= 0; i--)
        {
            EmailModel email = emailData.allEmails[i];

            // Only messages flagged isTrashed are candidates; messages moved out of trash through
            // InboxEmail or SaveEmail have the flag cleared.
            if (email.isTrashed)
            {
                DateTime emailTimeInDateTime = email.sendContinuousDateTime;
                DateTime currentTimeInDateTime = TimeController.Instance.GetCurrentContinuousTime();

                // Age is measured from the scheduled send time, not from when the message was
                // trashed. Example: a message sent seven days ago and trashed today is removed at
                // the next day change, since 7 ≥ 6.
                if (currentTimeInDateTime.Subtract(emailTimeInDateTime).TotalDays >= 6)
                {
                    emailData.allEmails.RemoveAt(i);
                }
            }
        }
    }

    // Serialization

    public EmailData GetEmailDataForSerialization()
    {
        // Prepares each message for saving, then returns the live EmailData instance itself rather
        // than a copy.
        for (int i = 0; i < emailData.allEmails.Count; i++) 
        {
            emailData.allEmails[i].SetEmailForSerialization();
        }

        // The save system receives the same object this controller keeps using.
        return emailData;
    }

    /// <summary>
    /// Restores loaded data. The parameter has the same name as the field, so the loop works on the
    /// incoming object, and the field is replaced only in the last line.
    /// </summary>
    public void SetEmailDataForSerialization(EmailData emailData)
    {
        // Each message rebuilds its runtime state from its saved form before the list is used.
        for (int i = 0; i < emailData.allEmails.Count; i++)
        {
            emailData.allEmails[i].SetEmailFromSerialization();
        }

        // From here on, polling, folder changes and purges all act on the loaded list and its
        // introductory flags.
        this.emailData = emailData;
    }
}
