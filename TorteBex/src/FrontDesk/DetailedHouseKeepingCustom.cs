/*
 * Declares an empty internal class with only a default constructor.
 */
using SBase;
using BelraBex;
using System.Windows.Forms;
using DatabaseHandlers;
using ShMSOffice;

namespace TorteBex.FrontDesk
{
	internal class DetailedHouseKeepingCustom
	{
		public DetailedHouseKeepingCustom()
		{
		}
	}
}
