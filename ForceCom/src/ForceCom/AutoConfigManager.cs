namespace ForceCom
{
	internal static class AutoConfigManager
	{
		/// <summary>
		/// IDs start at 1 + the current count and skip keys in use, so 0 is never issued and signals
		/// failure.
		/// </summary>
		public static uint AddAutoConfig(ref AutoConfig atcfg)
		{
			if (null == atcfg)
			{
				return 0;
			}

			lock (oDictionarySync)
			{
				try
				{
					uint ui32 = (uint)(1 + AutoConfigDictionary.Count);
					while (AutoConfigDictionary.ContainsKey(ui32))
					{
						ui32++;
					}

					AutoConfigDictionary.Add(ui32, atcfg);

					atcfg.ui32AutoConfigID = ui32;

					return ui32;
				}
				catch
				{
					return 0;
				}
			}
		}

		// AUTOCONFIG 을 처리하고 있는 인터페이스의 접근 권한을 제거한다.
		public static bool RemoveAutoConfig(uint dwId)
		{
			if (!AutoConfigDictionary.ContainsKey(dwId))
			{
				return false;
			}

			lock (oDictionarySync)
			{
				try
				{
					// Dispose runs first, which aborts any running worker and closes its channel
					// before the entry is dropped.
					AutoConfigDictionary[dwId].Dispose();

					AutoConfigDictionary.Remove(dwId);

					System.GC.Collect();
				}
				catch
				{
					return false;
				}
			}

			return true;
		}

		public static System.Object oDictionarySync = new System.Object();
		public static System.Collections.Generic.SortedDictionary<uint, AutoConfig> AutoConfigDictionary = new System.Collections.Generic.SortedDictionary<uint, AutoConfig>();
	}
}
