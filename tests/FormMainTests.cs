/*
 * Drives FormMain the way a user would, through its text boxes and radio buttons, with xUnit facts
 * checking the shown resistance, voltage, current, power and overload picture. The helpers find
 * controls by name, type text, move the focus on to btnClose so that whatever the form does when a
 * box loses focus runs, and pump the message loop with Application.DoEvents before asserting. Each
 * fact opens a fresh form. Parallel runs are disabled because every fact shares the one UI thread
 * and Application.OpenForms.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Resistance.Tests
{
	public class FormMainTests
	{
		static Control Find(Form form, string name)
		{
			// Searches nested containers too and takes the first match; an unknown name throws
			// IndexOutOfRangeException on the empty array.
			return form.Controls.Find(name, true)[0];
		}

		// The form writes every value with two decimals in the thread's culture.
		static void AssertShows(Form form, string box, double value)
		{
			Assert.Equal(value.ToString("0.00"), Find(form, box).Text);
		}

		// Types into a box and moves the focus on, as a user pressing Tab does.
		static void Enter(Form form, string box, string text)
		{
			TextBox edit = (TextBox) Find(form, box);
			edit.Focus();
			edit.Text = text;
			// Setting Text from code leaves Modified false, so it is set afterwards for any
			// handler that checks it.
			edit.Modified = true;
			TabThrough(form, box);
		}

		// Moves the focus into a box and on again without typing.
		static void TabThrough(Form form, string box)
		{
			Find(form, box).Focus();
			// Focusing another control makes the box lose focus, and DoEvents lets the queued
			// focus events run.
			Find(form, "btnClose").Focus();
			Application.DoEvents();
		}

		static void Choose(Form form, string radioButton)
		{
			((RadioButton) Find(form, radioButton)).Checked = true;
			Application.DoEvents();
		}

		// Image 0 is green, image 1 red.
		static bool ShowsOverload(Form form)
		{
			Color c = ((Bitmap) ((PictureBox) Find(form, "pictureBox")).Image).GetPixel(10, 10);
			// Only the red overload image has a pixel at (10,10) with more red than green.
			return c.R > c.G;
		}

		static string Snapshot(Form form)
		{
			// Joins the five boxes in a fixed order, so the whole form's state compares as one
			// string.
			return String.Join("|", new string[] { Find(form, "editResistance").Text, Find(form, "editVoltage").Text,
				Find(form, "editMaxPower").Text, Find(form, "editCurrent").Text, Find(form, "editPower").Text });
		}

		static FormMain Open()
		{
			FormMain form = new FormMain();
			form.Show();
			Application.DoEvents();
			return form;
		}

		[Fact]
		public void StartShowsConsistentDefaults()
		{
			using (FormMain form = Open()) {
				AssertShows(form, "editResistance", 1.0);
				AssertShows(form, "editVoltage", 1.0);
				AssertShows(form, "editCurrent", 1.0);
				AssertShows(form, "editMaxPower", 2.0);
				AssertShows(form, "editPower", 1.0);
				Assert.True(((RadioButton) Find(form, "radioBtnVoltage")).Checked);
				Assert.False(Find(form, "editCurrent").Enabled);
				Assert.False(ShowsOverload(form));
			}
		}

		[Fact]
		public void ResistanceKeepsTheSourceQuantityFixed()
		{
			using (FormMain form = Open()) {
				// Passing through a box keeps the precise value behind its rounded text.
				Enter(form, "editResistance", "0.016");
				TabThrough(form, "editResistance");
				AssertShows(form, "editCurrent", 62.5);

				// The voltage source stays at 1 V, so 4 Ω gives 0.25 A and 0.25 W.
				Enter(form, "editResistance", "4");
				AssertShows(form, "editVoltage", 1.0);
				AssertShows(form, "editCurrent", 0.25);
				AssertShows(form, "editPower", 0.25);

				Choose(form, "radioBtnCurrent");
				// The current source holds 0.25 A, so 8 Ω gives 2 V and 0.5 W.
				Enter(form, "editResistance", "8");
				AssertShows(form, "editCurrent", 0.25);
				AssertShows(form, "editVoltage", 2.0);
				AssertShows(form, "editPower", 0.5);

				// Zero resistance is refused, and both 8 Ω and 2 V stay.
				Enter(form, "editResistance", "0");
				AssertShows(form, "editResistance", 8.0);
				AssertShows(form, "editVoltage", 2.0);
			}
		}

		[Fact]
		public void VoltageUnderConstantVoltageSetsCurrentAndPower()
		{
			using (FormMain form = Open()) {
				Enter(form, "editResistance", "2");
				Enter(form, "editVoltage", "3");
				AssertShows(form, "editCurrent", 1.5);
				AssertShows(form, "editPower", 4.5);

				// 0.004 V shows as "0.00", so reading the text back would give 0 A; the precise
				// value gives 0.004 / 0.001 = 4 A.
				Enter(form, "editVoltage", "0.004");
				TabThrough(form, "editVoltage");
				Enter(form, "editResistance", "0.001");
				AssertShows(form, "editCurrent", 4.0);
			}
		}

		[Fact]
		public void CurrentUnderConstantCurrentSetsVoltageAndPower()
		{
			using (FormMain form = Open()) {
				Choose(form, "radioBtnCurrent");
				Enter(form, "editResistance", "2");
				Enter(form, "editCurrent", "1.5");
				AssertShows(form, "editVoltage", 3.0);
				AssertShows(form, "editPower", 4.5);

				// 0.004 A shows as "0.00"; kept precise, 0.004 × 1000 Ω gives 4 V.
				Enter(form, "editCurrent", "0.004");
				TabThrough(form, "editCurrent");
				Enter(form, "editResistance", "1000");
				AssertShows(form, "editVoltage", 4.0);
			}
		}

		[Fact]
		public void MaxPowerJudgesOverloadAgain()
		{
			using (FormMain form = Open()) {
				// The defaults dissipate 1 W, and 0.996 W shows as "1.00" yet is still below that,
				// so the picture turns red.
				Enter(form, "editMaxPower", "0.996");
				TabThrough(form, "editMaxPower");
				Assert.True(ShowsOverload(form));
				Enter(form, "editMaxPower", "0.5");
				Assert.True(ShowsOverload(form));
				// Zero is refused and the earlier 0.5 W limit stays.
				Enter(form, "editMaxPower", "0");
				AssertShows(form, "editMaxPower", 0.5);
				Enter(form, "editMaxPower", "3");
				Assert.False(ShowsOverload(form));
			}
		}

		[Fact]
		public void SourceSwitchEnablesOnlyTheSourceBox()
		{
			using (FormMain form = Open()) {
				Choose(form, "radioBtnCurrent");
				Assert.False(Find(form, "editVoltage").Enabled);
				Assert.True(Find(form, "editCurrent").Enabled);
				Choose(form, "radioBtnVoltage");
				Assert.True(Find(form, "editVoltage").Enabled);
				Assert.False(Find(form, "editCurrent").Enabled);
			}
		}

		[Fact]
		public void OverloadImageFollowsPower()
		{
			using (FormMain form = Open()) {
				// At 1 Ω, 2 V gives 4 W, above the default 2 W limit.
				Enter(form, "editVoltage", "2");
				Assert.True(ShowsOverload(form));
				Enter(form, "editVoltage", "1");
				Assert.False(ShowsOverload(form));
			}
		}

		[Fact]
		public void BadInputShowsTheErrorBoxAndTakesNothing()
		{
			using (FormMain form = Open()) {
				List<string> shown = new List<string>();
				// A forms timer ticks on the UI thread even while the modal message box runs its
				// own loop, so it can read and close the box and let Enter return.
				Timer closer = new Timer();
				closer.Interval = 100;
				closer.Tick += delegate {
					foreach (Form open in Application.OpenForms)
						if (open != form) {
							// Mono's message box keeps its text in this field.
							object text = open.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(open);
							shown.Add(open.Text + ": " + text);
							open.Close();
							return;
						}
				};
				closer.Start();
				string[] boxes = { "editResistance", "editVoltage", "editMaxPower", "editCurrent" };
				// Each box gets a different bad text: empty, letters, a trailing letter, a lone
				// minus sign.
				string[] bad = { "", "abc", "1x", "-" };
				for (int i = 0; i < boxes.Length; i++) {
					// editCurrent is disabled under the voltage source, so the source is switched
					// first.
					if (boxes[i] == "editCurrent")
						Choose(form, "radioBtnCurrent");
					string before = Snapshot(form);
					string typedOver = Find(form, boxes[i]).Text;
					Enter(form, boxes[i], bad[i]);
					// Each bad entry must show exactly one message with this caption and text.
					Assert.Equal(new string[] { "Input error!: Please enter a number!" }, shown);
					shown.Clear();
					// The focus stays in the box until the text parses; restore it so the next box
					// can be reached.
					Find(form, boxes[i]).Text = typedOver;
					Assert.Equal(before, Snapshot(form));
				}
				closer.Stop();
			}
		}

		[Fact]
		public void CloseButtonClosesTheWindow()
		{
			// There is no using block because the assertion checks that closing the shown form
			// disposed it.
			FormMain form = Open();
			((Button) Find(form, "btnClose")).PerformClick();
			Application.DoEvents();
			Assert.True(form.IsDisposed);
		}
	}
}
