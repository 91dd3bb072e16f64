using System;

using Tvsu.Util;

using Tvsu.Util.Log;

namespace Tvsu.Util
{
	/// <summary>
	/// Scheduler Info class handles the behavior for Scheduler Info.
	/// </summary>
	public class SchedulerInfo
	{
		/// <summary>
		/// Enum for the type of updates the scheduler will look for
		/// </summary>
		public enum UpdateTypeEnum
		{
			/// <summary>
			/// The integer values 0 to 2 are what TypeOfUpdates stores, so this order must not
			/// change.
			/// </summary>
			CRITICAL,
			RECOMMENDED,
			ALL
		}

		/// <summary>
		/// Enum for when the frequency will be either Weekly or Monthly
		/// </summary>
		private enum FrequencyEnum
		{
			/// <summary>
			/// WEEKLY being 0 makes it the value Frequency holds after construction or after a
			/// failed parse.
			/// </summary>
			WEEKLY,
			MONTHLY
		}

		/// <summary>
		/// Enum for the days of the week
		/// </summary>
		private enum DaysOfWeek
		{
			/// <summary>
			/// Index 0 is SUNDAY; RunOn stores this index for weekly schedules, so the order must
			/// match.
			/// </summary>
			SUNDAY,
			MONDAY,
			TUESDAY,
			WEDNESDAY,
			THURSDAY,
			FRIDAY,
			SATURDAY
		}

		/// <summary>
		/// Enum for Notify Options.
		/// </summary>
		private enum NotifyOptionsEnum
		{
			/// <summary>
			/// Index 1 (NOTIFY) is the fallback when validation fails.
			/// </summary>
			DOWNLOADANDINSTALL,
			NOTIFY,
			DOWNLOAD
		}

		/// <summary>
		/// Enum for Enabled
		/// </summary>
		private enum EnabledEnum
		{
			YES,
			NO
		}

		/// <summary>
		/// XML key for the enable/disable attribute for the scheduler settings.
		/// </summary>
		private string enabledkey;

		///<summary>
		/// XML key for the Type of Updates settings for the scheduler settings
		/// </summary>
		private string typeofupdateskey;

		///<summary>
		/// XML key for the Frequency settings for the scheduler settings
		/// </summary>
        private string frequencykey;

		///<summary>
		/// XML key for the RunOn setting for the scheduler settings
		/// </summary>
		private string runonkey;
		
		///<summary>
		/// XML key for the RunAt settings for the scheduler settings
		/// </summary>
		private string runatkey;

		///<summary>
		/// XML key for the Notification options for the scheduler settings
		/// </summary>
		private string notificationkey;

        /// <summary>
        /// Flag to include or not the reboot pack when using the scheduler
        /// </summary>
        private bool includeRebootPack;


		/// <summary>
		/// Indicates if the scheduler is enabled
		/// </summary>
		private bool enabled;

		/// <summary>
		/// Indicates the type of updates the scheduler will look for
		/// </summary>
		private int typeofupdates;

		/// <summary>
		/// Indicates the frequency the scheduler will run
		/// </summary>
		private int frequency;

		/// <summary>
		/// Indicates the day or week to run the scheduler
		/// </summary>
		private int runon;

		/// <summary>
		/// Indicates the time the scheduler will run
		/// </summary>
		private string runat;

		/// <summary>
		/// Indicates the notification settings for the scheduler
		/// </summary>
		private int notification;

        private TvsuLogger logger = TvsuLogger.Instance;

		/// <summary>
		/// Constructor for class.
		/// </summary>
		public SchedulerInfo()
		{
		}

		/// <summary>
		/// Attribute for Enabled key.
		/// </summary>
		public string EnabledKey
		{
			get 
			{                
				// The getters overwrite the stored key from the typed fields, so reading a key
				// after setting it but before Validate returns the old typed value, not the value
				// that was set.
				enabledkey = enabled ? EnabledEnum.YES.ToString() : EnabledEnum.NO.ToString();
				return enabledkey; 
			}
			set { enabledkey = value; }
		}

		/// <summary>
		/// Attribute for TypeOfUpdates key.
		/// </summary>
		public string TypeOfUpdatesKey
		{
			get 
			{
				// Enum.Parse of a numeric string accepts numbers outside the defined range and
				// returns them as numbers, for example "7".
				typeofupdateskey = Enum.Parse(typeof(UpdateTypeEnum), typeofupdates.ToString(), true).ToString(); 
				return typeofupdateskey; 
			}
			set { typeofupdateskey = value; }
		}

		/// <summary>
		/// Attribute for Frequency key.
		/// </summary>
		public string FrequencyKey
		{
			get 
			{
				frequencykey = Enum.Parse(typeof(FrequencyEnum), frequency.ToString(), true).ToString(); 
				return frequencykey; 
			}
			set { frequencykey = value; }
		}

		/// <summary>
		/// Attribute for RunOn key.
		/// </summary>
        /// On weekly its a between 0 and 6, for monthly its a number from 1 to 28
		public string RunOnKey
		{
			get 
			{
                if (frequency == (int)FrequencyEnum.WEEKLY)
                {
                    runonkey = Enum.Parse(typeof(DaysOfWeek), runon.ToString(), true).ToString();
                }
                else
                {
                    // Monthly runon is 0-based, so the stored 0 is shown as "1" and 27 as "28".
                    runonkey = (runon + 1).ToString();
                }

                return runonkey; 
			}            
			set { runonkey = value; }
		}
        /// <summary>
        /// The time is always in 24 format.
        /// </summary>
		public string RunAtKey
		{
			get 
			{ 
				// A null time is shown as an empty string.
				runatkey = runat ?? ""; 
				return runatkey; 
			}
            set { runatkey = value; }
		}

		/// <summary>
		/// Attribute for NotifyOptions key.
		/// </summary>
		public string NotifyOptionsKey
		{
			get 
			{
				
				notificationkey = Enum.Parse(typeof(NotifyOptionsEnum), notification.ToString(), true).ToString();
                if (IncludReboot)
                {
                    // Validate strips this suffix again by cutting at the first space, so "NOTIFY
                    // -INCLUDEREBOOT" round-trips.
                    notificationkey += " -INCLUDEREBOOT";
                }
                return notificationkey; 
			}
			set { notificationkey = value; }
		}

        /// <summary>
        /// Attribute to flag for reboot pack in the scheduler
        /// </summary>
        public bool IncludReboot
        {
            get { return includeRebootPack; }
            set { includeRebootPack = value; }
        }

		/// <summary>
		/// Attribute for Enabled.
		/// </summary>
		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		/// <summary>
		/// Attribute for TypeOfUpdates.
		/// </summary>
		public int TypeOfUpdates
		{
			get { return typeofupdates; }
			set { typeofupdates = value; }
		}

		/// <summary>
		/// Attribute for Frequency.
		/// </summary>
		public int Frequency
		{
			get { return frequency; }
			set { frequency = value; }
		}

		/// <summary>
		/// Attribute for RunOn.
		/// </summary>
		public int RunOn
		{
			get { return runon; }
			set { runon = value; }
		}

		/// <summary>
		/// Attribute for RunAt.
		/// </summary>
		public string RunAt
		{
			get { return runat; }
			set { runat = value; }
		}

		/// <summary>
		/// Attribute for NotifyOptions.
		/// </summary>
		public int NotifyOptions
		{
			get { return notification; }
			set { notification = value; }
		}

		/// <summary>
		/// Method for validating the keys (public for UnitTesting).
		/// </summary>
		public void Validate()
		{
			try
			{
				EnabledEnum e = (EnabledEnum)Enum.Parse(typeof(EnabledEnum), enabledkey, true);  //throws ArgumentException
				switch (e)
				{
					case EnabledEnum.YES: enabled = true; break;
					case EnabledEnum.NO : enabled = false; break;
				}				
			}
			catch(Exception)
			{
                logger.Fine("Error parsing " + enabledkey + " as <EnabledEnum>, will use default (false).");
				enabled = false;
			}

			try
			{
				// On failure typeofupdates keeps its previous value, which is only CRITICAL (0)
				// when it was never set.
				typeofupdates = (int)Enum.Parse(typeof(UpdateTypeEnum), typeofupdateskey, true);  //throws ArgumentException
			}
			catch(Exception)
			{
				logger.Fine("Error parsing " + typeofupdateskey + " as <UpdateTypeEnum>, will use default (Critical).");
			}

            try
            {
                // Parsed before runon because runon is read differently for weekly and monthly.
                frequency = (int)Enum.Parse(typeof(FrequencyEnum), frequencykey, true);  //throws ArgumentException
            }
            catch(Exception)
            {
				logger.Fine("Error parsing " + frequencykey + " as <FrequencyEnum>, will use default (Weekly).");
			}

            //On weekly its a between 0 and 6, for monthly its a number from 1 to 28
            if (frequency == (int)FrequencyEnum.WEEKLY)
            {
                try
                {
                    // Case is ignored, as for the other keys. A numeric string such as "3" also
                    // parses.
                    runon = (int)Enum.Parse(typeof(DaysOfWeek), runonkey, true);  //throws ArgumentException
                }
                catch (Exception)
                {
                    logger.Fine("Error parsing " + runonkey + " as <DaysOfWeek>, will use default (Monday).");
                    runon = (int)DaysOfWeek.MONDAY;
                }
            }
            else
            {
                //For monthly the index is a number between 0 and 27(0 based), the will translate to 1 and 28
                try{
                    // Example: "15" gives 14, and "29" is out of range and resets to 0, shown as
                    // "1".
                    runon = int.Parse(runonkey) - 1;
                    if (runon < 0 || runon > 27)
                    {
                        logger.Fine("Error in range of <RunOn>, will use default (1).");
                        runon = 0;
                    }
                }
                catch (Exception)
                {
                    logger.Fine("Error parsing " + runonkey + " as <int>, will use default (1).");
                    runon = 0;
                }
            }

            try
            {
                //If the parse works, check if it is in range.  Will throw exception otherwise.
                int hour=0, min=0;
                // "7:30" gives 7 and 30, and "7" alone gives hour 7 with minutes 0, stored as
                // "7:00".
                if (runatkey.IndexOf(":") != -1)
                {
                    hour = int.Parse(runatkey.Substring(0,runatkey.IndexOf(":")));
                    min = int.Parse(runatkey.Substring(runatkey.IndexOf(":")+1));
                }
                else
                {
                    hour = int.Parse(runatkey);
                }
                if (hour < 0 || hour > 23 || min < 0 || min > 59)
                {
                    logger.Fine("Error in range of <RunAt>, will use default (12:00 PM).");
                    // The fallback stored is "0:00", midnight.
                    runat = "0:00";
                }
                else
                {
                    runat = (runatkey.IndexOf(":") == -1)? runatkey+":00":runatkey;
                }
            }
            catch (Exception)
            {
                logger.Fine("Error parsing " + runatkey + " as <int>, will use default (12:00 PM).");
                runat = "0:00";
            }

			try
			{
                //Parse out any other parameters like -INCLUDEREBOOT 
                string optionName = null;
                // Set from the key each time, so a key without the suffix clears it.
                IncludReboot = false;
                if (notificationkey.Contains("-INCLUDEREBOOT"))
                {
                    IncludReboot = true;
                    // Everything before the first space is taken as the option name, so the suffix
                    // has to come after a space.
                    optionName = notificationkey.Substring(0, notificationkey.IndexOf(" "));                    
                }
                else
                {
                    optionName = notificationkey;
                }

                NotifyOptionsEnum n = (NotifyOptionsEnum)Enum.Parse(typeof(NotifyOptionsEnum), optionName, true);  //throws ArgumentException
                notification = (int)n;
            }
			catch(Exception)
			{
				logger.Fine("Error parsing " + notificationkey + " as <int>, will use default (Notify).");
				notification = (int)NotifyOptionsEnum.NOTIFY;
			}

        }

		/// <summary>
		/// Override the ToString() method to return the results of the object
		/// </summary>
		/// <returns>ToString</returns>
		public override string ToString()
		{
			return "SchedulerInfo contents: \n" +
				enabled + " = " + enabledkey + "\n" +
				typeofupdates + " = " + typeofupdateskey + "\n" +
				frequency + " = " + frequencykey + "\n" +
				runon + " = " + runonkey + "\n" +
				runat + " = " + runatkey + "\n" +
				notification + " = " + notificationkey;
		}

    }
}
