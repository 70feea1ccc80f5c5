/*
 * Holds the settings and latest reading of one alarm: whether it is enabled, its type, its
 * threshold as a value and as a percentage, its trigger condition, and the current value in analog
 * or digital form.
 */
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
		public bool isDigital
		{
			get
			{
				bool result = false;
				if (AlarmsTypes.IsDigital(this.AlarmType))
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
