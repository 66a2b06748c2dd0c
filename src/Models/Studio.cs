/*
 * Two serializable data holders: Studio carries a studio's id, name, price range and picture
 * fields, and PayDetail carries a payment record's id, creation time, intent and state, all as
 * strings.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Models
{
	[Serializable]
	public class Studio
	{
		public string CoverPic;
		public int Id;
		public string Name;
		public float PriceMin;
		public float PriceMax;
		public string HeadPic;
		public List<string> PicList;
	}
	
	[Serializable]
	public class PayDetail
	{
		public string create_time;
		public string id;
		public string intent;
		public string state;
	}
}
