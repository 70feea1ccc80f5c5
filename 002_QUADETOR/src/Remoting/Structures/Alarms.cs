namespace QUADETOR.Remoting.Structures
{
	public class Alarms
	{
		public bool Enabled
		{
			get;
			set;
		}
		public AlarmsTypes.AlarmTypes AlarmType
		{
			get;
			set;
		}
		public float TresholdValue
		{
			get;
			set;
		}
		public int TresholdPercents
		{
			get;
			set;
		}
		public AlarmsTypes.TriggerAt TrigAt
		{
			get;
			set;
		}
		public byte ActualValueDigital
		{
			get;
			set;
		}
		public float ActualValue
		{
			get;
			set;
		}
		/// <summary>
		/// True only for alarm type codes 202 to 299; 201 and 300 count as analog.
		/// </summary>
		public bool isDigital
		{
			get
			{
				bool result = false;
				if ((int)this.AlarmType > 201 && (int)this.AlarmType < 300)
				{
					result = true;
				}
				return result;
			}
		}
		public int LowerThen
		{
			get;
			set;
		}
	}
}
