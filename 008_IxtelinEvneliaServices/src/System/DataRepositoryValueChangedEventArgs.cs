/*
 * Event data that carries a string key and an untyped object value; handlers must cast the value.
 */
using System;

namespace Ixtelin.Evnelia.Services.System
{
	public class DataRepositoryValueChangedEventArgs : EventArgs
	{
		public object Value { get; set; }
		public string Key { get; set; }
	}
}
