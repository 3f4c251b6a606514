using System;
using System.Collections.Generic;


namespace AlleNor.Modelling.MetaData
{
	/// <summary>
	/// Static helper class to facilitate operations with flag based ModelUsageTypes values.
	/// Use it as Flags.Is(instance, flag).
	/// </summary>
	public static class Flags
	{
		/// <summary>
		/// Returns if the flags are enabled on the instance.
		/// </summary>
		/// <param name="instance">The collection of flags against which the check has to be done.</param>
		/// <param name="flag">The flag to find in the instance.</param>
		/// <returns>True, if the instance has the flag.</returns>
		public static bool Is(ModelUsageTypes instance, ModelUsageTypes flag)
		{
			// Every bit of the flag must be present; a zero flag always yields true.
			return ((instance & flag) == flag);
		}

		public static List<ModelUsageTypes> GetElements(ModelUsageTypes instance)
		{
			var elements = new List<ModelUsageTypes>();
			// Any zero member of the enum is always included, and combined members are listed when
			// all their bits are set.
			foreach (ModelUsageTypes flag in Enum.GetValues(typeof(ModelUsageTypes)))
			{
				if ((instance & flag) == flag)
				{
					elements.Add(flag);
				}
			}
			return elements;
		}

		public static List<ModelUsageTypes> GetMissingElements(ModelUsageTypes instance)
		{
			var elements = GetElements(instance);
			var allValues = Enum.GetValues(typeof(ModelUsageTypes));
			// Returns the members not fully contained in the instance, e.g. a partly set combined
			// member counts as missing.
			var missingElements = new List<ModelUsageTypes>(allValues.Length);
			foreach (ModelUsageTypes flag in allValues)
			{
				if (elements.IndexOf(flag) == -1)
				{
					missingElements.Add(flag);
				}
			}
			return missingElements;
		}

		/// <summary>
		/// Set the specified flag on this instance.
		/// </summary>
		/// <param name="instance">The collection of flags against which the flag has to be set.</param>
		/// <param name="flag">The flag to set.</param>
		/// <returns>The new set of flags with the current flag set.</returns>
		public static ModelUsageTypes Set(ModelUsageTypes instance, ModelUsageTypes flag)
		{
			return (instance | flag);
		}

		/// <summary>
		/// Clears the specified flag on this instance.
		/// </summary>
		/// <param name="instance">The collection of flags against which the flag has to be cleared.</param>
		/// <param name="flag">The flag to clear.</param>
		/// <returns>The new set of flags without the current flag.</returns>
		public static ModelUsageTypes Clear(ModelUsageTypes instance, ModelUsageTypes flag)
		{
			// Removes every bit of the flag, including bits shared with other set flags.
			return (instance & ~(flag));
		}

		/// <summary>
		/// Checks if the specified flags are set.
		/// </summary>
		/// <param name="instance">The collection of flags against which the check has to be done.</param>
		/// <param name="flags">The flags to check.</param>
		/// <returns>True, if all flags are set.</returns>
		public static bool IsAll(ModelUsageTypes instance, params ModelUsageTypes[] flags)
		{
			// An empty flags array gives true.
			bool isAll = true;
			foreach (ModelUsageTypes flag in flags)
			{
				if (!Is(instance, flag))
				{
					isAll = false;
					break;
				}
			}
			return isAll;
		}


		/// <summary>
		/// Checks if atleast one of the specified flags is set.
		/// </summary>
		/// <param name="instance">The collection of flags against which the check has to be done.</param>
		/// <param name="flags">The flags to check.</param>
		/// <returns>True, if atleast one flag is set.</returns>
		public static bool IsAny(ModelUsageTypes instance, params ModelUsageTypes[] flags)
		{
			// An empty flags array gives false.
			bool isAny = false;
			foreach (ModelUsageTypes flag in flags)
			{
				if (Is(instance, flag))
				{
					isAny = true;
					break;
				}
			}
			return isAny;
		}

		/// <summary>
		/// Sets the specified flags on the instance.
		/// </summary>
		/// <param name="instance">The collection of flags against which the flag has to be set.</param>
		/// <param name="flags">The flags to set on the instance.</param>
		/// <returns>The new set of flags.</returns>
		public static ModelUsageTypes SetAll(ModelUsageTypes instance, params ModelUsageTypes[] flags)
		{
			foreach (ModelUsageTypes flag in flags)
			{
				instance = instance | flag;
			}
			return instance;
		}

		/// <summary>
		/// Clears all the specified flags.
		/// </summary>
		/// <param name="instance">The collection of flags against which the flags have to be cleared.</param>
		/// <param name="flags">The flags to clear.</param>
		/// <returns>The new set of flags.</returns>
		public static ModelUsageTypes ClearAll(ModelUsageTypes instance, params ModelUsageTypes[] flags)
		{
			foreach (ModelUsageTypes flag in flags)
			{
				instance = (instance & ~(flag));
			}
			return instance;
		}

		/// <summary>
		/// Replaces the old flag with the new flag.
		/// </summary>
		/// <param name="instance">The collection of flags against which the replacement has to be done.</param>
		/// <param name="newFlag">The new flag.</param>
		/// <param name="oldFlag">The old flag.</param>
		/// <returns>New set of flags with the needed modification.</returns>
		public static ModelUsageTypes Replace(ModelUsageTypes instance, ModelUsageTypes newFlag, ModelUsageTypes oldFlag)
		{
			// The old flag is cleared before the new one is set, so bits the two share stay set.
			instance = Clear(instance, oldFlag);
			return instance | newFlag;
		}
	}
}
