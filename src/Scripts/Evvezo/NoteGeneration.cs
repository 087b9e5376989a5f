/*
 * Turns a MIDI file's bytes into note start times in seconds. Note-ons and tempo changes from
 * every track are merged and sorted by tick, then elapsed seconds are summed across tempo segments
 * for each note in order.
 */
using System;
using System.Collections.Generic;
using System.IO;
using NAudio.Midi;

namespace Evvezo.Data
{
	public enum Difficulty
	{
		Easy
	}

	[Serializable]
	public class NoteData
	{
		public float time; // seconds from the song's start
		public int note;   // MIDI note number
	}

	public static class NoteGeneration
	{
		public static void LoadFileContent(byte[] bytes, Difficulty difficulty, Action<List<NoteData>> onDone, Action<string> onError)
		{
			List<NoteData> notes;
			try
			{
				notes = ReadNotes(bytes);
			}
			catch (Exception ex)
			{
				onError(ex.Message);
				return;
			}
			// onDone runs outside the try, so an exception thrown by the callback reaches the
			// caller instead of onError.
			onDone(notes);
		}

		static List<NoteData> ReadNotes(byte[] bytes)
		{
			MidiFile midi = new MidiFile(new MemoryStream(bytes), false);
			double ticksPerQuarter = midi.DeltaTicksPerQuarterNote;

			List<TempoEvent> tempos = new List<TempoEvent>();
			List<NoteOnEvent> noteOns = new List<NoteOnEvent>();
			for (int track = 0; track < midi.Tracks; track++)
			{
				foreach (MidiEvent e in midi.Events[track])
				{
					if (e is TempoEvent)
						tempos.Add((TempoEvent)e);
					else if (e is NoteOnEvent && ((NoteOnEvent)e).Velocity > 0)
						noteOns.Add((NoteOnEvent)e);
				}
			}
			tempos.Sort((a, b) => a.AbsoluteTime.CompareTo(b.AbsoluteTime));
			noteOns.Sort((a, b) => a.AbsoluteTime.CompareTo(b.AbsoluteTime));

			List<NoteData> notes = new List<NoteData>();
			double seconds = 0;
			long lastTick = 0;
			double microsPerQuarter = 500000; // 120 bpm until the first tempo event
			int tempoIndex = 0;
			foreach (NoteOnEvent noteOn in noteOns)
			{
				// A tempo at the same tick as a note already applies to it. With 480 ticks per
				// quarter, a note at tick 960 lands at 960×0.5/480 = 1.0 s. If a 250000 µs tempo
				// starts at tick 960, a note at tick 1440 lands at 1.0 + 480×0.25/480 = 1.25 s.
				while (tempoIndex < tempos.Count && tempos[tempoIndex].AbsoluteTime <= noteOn.AbsoluteTime)
				{
					seconds += (tempos[tempoIndex].AbsoluteTime - lastTick) * microsPerQuarter / 1000000.0 / ticksPerQuarter;
					lastTick = tempos[tempoIndex].AbsoluteTime;
					microsPerQuarter = tempos[tempoIndex].MicrosecondsPerQuarterNote;
					tempoIndex++;
				}
				float time = (float)(seconds + (noteOn.AbsoluteTime - lastTick) * microsPerQuarter / 1000000.0 / ticksPerQuarter);
				notes.Add(new NoteData { time = time, note = noteOn.NoteNumber });
			}
			return notes;
		}
	}
}
