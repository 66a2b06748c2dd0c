using System;
using System.Collections.Generic;

namespace Models
{
	/// <summary>
	/// Reply fields every server answer carries: code 0 is success.
	/// </summary>
	[Serializable]
	public class BaseModel
	{
		public int code;
		public string message;
	}

	[Serializable]
	public class User
	{
		public int Id;
		public int Type;
		public string LoginAccount;
		public string UserName;
		public string Token;
		public string ShopName;
		public string ShopPhone;
		public string ShopAddress;
	}

	[Serializable]
	public class UserModel : BaseModel
	{
		public User User;
	}

	[Serializable]
	public class StudioListModel : BaseModel
	{
		public List<Studio> StudioList;
	}

	/// <summary>
	/// The payment result the native side sends with data.pay.
	/// </summary>
	[Serializable]
	public class PayMssage
	{
		public PayDetail response;
	}
}
