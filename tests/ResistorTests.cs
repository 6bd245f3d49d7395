/*
 * Unit tests for Resistor: OverloadChanged should fire only when the overload state flips, and
 * only the quantity picked by Source should accept writes.
 */
using System.Collections.Generic;
using Xunit;

namespace Resistance.Tests
{
	public class ResistorTests
	{
		[Fact]
		public void OverloadChangedFiresOnlyOnFlipsWithTheNewState()
		{
			Resistor r = new Resistor();
			r.MaxPower = 4.0;
			List<string> seen = new List<string>();
			r.OverloadChanged += delegate(object sender, OverloadEventArgs e) {
				// Pairing the event's value with the sender's Overload checks that the state is
				// already updated when the event fires.
				seen.Add(e.Overload + "/" + ((Resistor) sender).Overload);
			};
			r.Voltage = 2.0;	// 4 W: at the limit, not over it
			r.Voltage = 3.0;
			// At 2.5 V the power is still over the limit, so the test expects no event here.
			r.Voltage = 2.5;
			r.Voltage = 1.0;
			Assert.Equal(new string[] { "True/True", "False/False" }, seen);
		}

		[Fact]
		public void OnlyTheSourceQuantityCanBeSet()
		{
			Resistor r = new Resistor();
			r.Current = 5.0;
			Assert.Equal(1.0, r.Current);
			r.Source = SourceType.ConstantCurrent;
			r.Voltage = 5.0;
			Assert.Equal(1.0, r.Voltage);
			Assert.Equal(1.0, r.Power);
		}
	}
}
