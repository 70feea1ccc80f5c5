using QUADETOR.Communication;
using QUADETOR.Lib;

namespace QUADETOR.Types.Delegates
{
	/// <summary>
	/// Int Archive is an archive index number.
	/// </summary>
	public delegate CAdvancedArchiveInformation DelegateGetAdvancedArchiveInformation(DeviceUrl deviceUrl,int Archive);
	public delegate void DelegateShowMessageErrCode(int Message,int Err, string AddText);
	/// <summary>
	/// Returns true to retry.
	/// </summary>
	public delegate bool DelegateTryAgainQuestion(string Caption, string Message);
	/// <summary>
	/// 0 - CHYBA OPAKUJ  <br/>
	/// 1 - CHYBĚJÍCÍ ZÁZNAMY PŘESKOČ <br/>
	/// 2 - VZOREK KE STAŽENÍ PŘESKOČ (ikdyž nemusí existovat na SMF daný vzorek, tak to nepřeskakuje) <br/>
	/// 3 - DALŠÍ VZOREK KE STAŽENÍ PŘESKOČ (zde o chyběním - VZOREK KE STAŽENÍ PŘESKOČ) <br/>
	/// =>CHYBA OPAKUJ
	/// </summary>
	public delegate int DelegateTryAgainSkipBadRecordsSkipWholeArchiveQuestion(string Caption, string Message);
}
