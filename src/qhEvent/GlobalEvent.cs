using System;
using System.Collections.Generic;

namespace qhEvent
{
	// 业务逻辑事件 ID
	public class ID
	{
		/// <summary>
		/// Ids are grouped in fixed ranges: input 1-99, charinfo 100-999, ui 1000-9999, gameplay
		/// 10000-19999; a new id must stay inside its range or it clashes with the next group.
		/// </summary>
		const int __base = 0;

		#region Ui Input

		const int __input_begin = __base + 1;

		public const int input_tap = __input_begin + 0;
		public const int input_drag_start = __input_begin + 1;
		public const int input_drag_move = __input_begin + 2;
		public const int input_drag_end = __input_begin + 3;

		public const int input_pinch_start = __input_begin + 4;
		public const int input_pinch_move = __input_begin + 5;
		public const int input_pinch_end = __input_begin + 6;

		public const int input_microphone = __input_begin + 7;
        public const int input_photoalbum = __input_begin + 8;
        public const int input_otherlogin = __input_begin + 9;
        public const int input_pay = __input_begin + 10;

        const int __input_end = __base + 100;

		#endregion Ui Input

		#region CharInfo

		const int __charinfo_begin = __input_end;

		public const int charinfo_gold_changed = __charinfo_begin + 0;
		public const int charinfo_task_receive = __charinfo_begin + 1;
		public const int charinfo_task_finish = __charinfo_begin + 2;

		public const int charinfo_bought_model = __charinfo_begin + 3;
		public const int charinfo_bought_texture = __charinfo_begin + 4;

		public const int charinfo_sold_model = __charinfo_begin + 5;

		const int __charinfo_end = __base + 1000;

		#endregion CharInfo


		#region Ui

		const int __ui_begin = __charinfo_end;

		public const int ui_lang_change = __ui_begin + 0;
		public const int ui_full_opaque_activate = __ui_begin + 1;

		const int __ui_end = __base + 10000;

		#endregion Ui


		#region Gameplay

		const int __gameplay_begin = __ui_end;

		public const int gameplay_model_onclick = __gameplay_begin + 0;
		public const int gameplay_model_onDBclick = __gameplay_begin + 1;


		public const int gameplay_model_load_start = __gameplay_begin + 2;
		public const int gameplay_model_load_end = __gameplay_begin + 3;

		public const int display_model_activate = __gameplay_begin + 10;
		public const int display_model_change = __gameplay_begin + 11;

		public const int display_model_freemode = __gameplay_begin + 12;
		public const int display_model_next = __gameplay_begin + 13;

		public const int display_model_last = __gameplay_begin + 14;

		public const int display_model_layout_types = __gameplay_begin + 15;
		public const int display_model_layout_toggle = __gameplay_begin + 16;

        public const int display_model_hide_helpimg = __gameplay_begin + 17;

        public const int display_model_remove = __gameplay_begin + 18;



        //制作流程
        const int __makeprocess_begin = __gameplay_begin + 100;

        public const int makeprocess_glazecolor_onclick = __makeprocess_begin + 0;
        public const int makeprocess_narrowtexture_onclick = __makeprocess_begin + 1;
        public const int makeprocess_narrowcolor_onclick = __makeprocess_begin + 2;
        public const int makeprocess_maintexture_onclick = __makeprocess_begin + 3;
        public const int makeprocess_premodel_onclick = __makeprocess_begin + 4;
        public const int makeprocess_updatemoney = __makeprocess_begin + 5;
        public const int makeprocess_getnarrowcolor = __makeprocess_begin + 6;
        public const int makeprocess_showchoosedback = __makeprocess_begin + 7;
        public const int makeprocess_unlocktexture = __makeprocess_begin + 8;
        public const int makeprocess_unlockpremodel = __makeprocess_begin + 9;
        public const int makeprocess_changepanelstate = __makeprocess_begin + 10;
        public const int makeprocess_resetbutton = __makeprocess_begin + 11;
        public const int makeprocess_showcolorpanel = __makeprocess_begin + 12;
        public const int makeprocess_shownarrowtexturepanel = __makeprocess_begin + 13;
        public const int makeprocess_showmaintexturepanel = __makeprocess_begin + 14;
        public const int makeprocess_changeturntable = __makeprocess_begin + 15;
        public const int makeprocess_setnarrowtexture_success = __makeprocess_begin + 16;
        public const int makeprocess_onglazecolorchange = __makeprocess_begin + 17;
        public const int makeprocess_ongotoburn = __makeprocess_begin + 18;
        public const int makeprocess_showbook = __makeprocess_begin + 19;

        public const int makeprocess_LapeiToDecal = __makeprocess_begin + 20;
        public const int makeprocess_LeaveDecal = __makeprocess_begin + 21;
        public const int TurnPage = __makeprocess_begin + 22;

        //烧制界面
        const int __burn_begin = __gameplay_begin + 200;
        public const int burn_start = __burn_begin + 0;
        public const int burn_finish = __burn_begin + 1;
        public const int burn_countdown_end = __burn_begin + 2;
        public const int EVT_BurnCurveSampleFinish = __burn_begin + 3;

		// shop gui
		private const int _workshop_beging = __gameplay_begin + 300;

		/// <summary>
		/// 点击面板 弹出详细信息界面事件
		/// </summary>
		public const int workshop_onItemShowDetailClick = _workshop_beging + 0;
		/// <summary>
		/// 点击购买按钮时的事件
		/// </summary>
		public const int workshop_onItemBuyClick = _workshop_beging + 1;
		/// <summary>
		/// 提交个性化信息时的事件
		/// </summary>
		public const int workshop_onInfoSumbited = _workshop_beging + 2;

        private const int _Order_begin = __gameplay_begin + 400;
        /// <summary>
        /// order界面 一星进度改变时的事件
        /// </summary>
        public const int _Order_OnStarChange = _Order_begin + 0;
        public const int _Sell_OnModelClick = _Order_begin + 1;



		const int __gameplay_end = __base + 20000;

		#endregion Gameplay

	}

	// global event that across the scenes
	public class GlobalEvent
	{
		// return whether the listener is satisfied, result is a veto value
		public delegate bool DelegateType<T>(object sender, T e);

		/// <summary>
		/// Static across scenes, so listeners of destroyed objects stay here until unsubscribed.
		/// </summary>
		private static Dictionary<int, Delegate> m_Delegates = new Dictionary<int, Delegate>();

		//Register the event.
		//evnt - either the type of the event, or if the system is being used for object specific events it would be a reference to the instance of the object.
		//listener - a reference to the listener that is being used to respond to events.
		public static void subscribe<T>(int evnt, DelegateType<T> listener)
		{
			Delegate delegateA;

			if (m_Delegates.TryGetValue(evnt, out delegateA))
			{
				// Combine keeps duplicates, so subscribing the same listener twice makes it run
				// twice per fire.
				m_Delegates[evnt] = Delegate.Combine(delegateA, listener);
			}
			else
			{
				m_Delegates[evnt] = listener;
			}
		}

		//Cancel the registration for the event specified.
		//evnt - either the type of the event, or if the system is being used for object specific events it would be a reference to the instance of the object.
		//listener - a reference to the listener that is being used to respond to events.
		public static void unsubscribe<T>(int evnt, DelegateType<T> listener)
		{
			Delegate delegateA;

			if (m_Delegates.TryGetValue(evnt, out delegateA))
			{
				Delegate currentDel = Delegate.Remove(delegateA, listener);

				// Removing the last listener drops the key, so the map never holds null delegates.
				if (currentDel == null)
					m_Delegates.Remove(evnt);
				else
					m_Delegates[evnt] = currentDel;
			}
		}

		// cancel all listeners for event
		public static void unsubscribe_all<T>(params int[] evnts)
		{
			for (int i = 0; i < evnts.Length; ++i)
			{
				int evnt = evnts[i];
				if (m_Delegates.ContainsKey(evnt))
				{
					m_Delegates.Remove(evnt);
				}
			}
		}

		// Event Sender to fire the specified event.
		//evnt - either the type of the event, or if the system is being used for object specific events it would be a reference to the instance of the object.
		//param - an EventArgs class or subclass holding data to be passed to listeners of the event. Can be used to differentiate different events of the same type, contain information about the event or contain a reference to the object that fired the event.

		public static void fire<T>(int evnt, object sender, T arg)
		{
			Delegate handle;

			if (m_Delegates.TryGetValue(evnt, out handle))
			{
				// copy invocation list and reverse
				Delegate[] clist = handle.GetInvocationList();
				// Listeners run from last subscribed to first.
				for (int i = clist.Length - 1; i >= 0; --i)
				{
					var listener = clist[i] as DelegateType<T>;
					bool continueToInvoke = listener(sender, arg);
					if (!continueToInvoke)
					{
						// unsubscribe the delegate from the listeners as they are now, which a listener may have changed
						m_Delegates.TryGetValue(evnt, out handle);
						Delegate currentDel = Delegate.Remove(handle, listener);
						handle = currentDel;

						if (currentDel == null)
						{
							m_Delegates.Remove(evnt);
						}
						else
						{
							m_Delegates[evnt] = currentDel;
						}
					}
				}
			}
		}
			
	}

}
