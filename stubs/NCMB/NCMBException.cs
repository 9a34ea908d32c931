// NCMB Unity SDK の NCMBException の代替 (動く置き換え): ゲームの呼び出しから書いたもの
using System;

namespace NCMB
{
	public class NCMBException : Exception
	{
		public NCMBException(string errorCode, string errorMessage) : base(errorMessage)
		{
			ErrorCode = errorCode;
			ErrorMessage = errorMessage;
		}

		public string ErrorCode { get; set; }
		public string ErrorMessage { get; set; }
	}
}
