/*
 * Builds a MIDI file in memory and passes its bytes to NoteGeneration.LoadFileContent, which
 * reports either a note list or an error message through two callbacks. Load turns the two
 * callbacks into a return value and an out parameter. The tests check that notes from several
 * tracks come back merged in time order, in seconds under a changing tempo, and that bytes that
 * are not MIDI reach the error callback.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Evvezo.Data;
using NAudio.Midi;
using Xunit;

public class NoteGenerationTests
{
	// Two tracks at 480 ticks a quarter: 120 bpm, then 60 bpm from tick 960.
	static byte[] Midi()
	{
		// Timing: 500000 µs a quarter makes tick 480 fall at 0.5 s and tick 960 at 1 s. From tick
		// 960 a quarter lasts 1 s, so tick 1440 falls at 1 + 1 = 2 s.
		MidiEventCollection events = new MidiEventCollection(1, 480);
		events.AddTrack();
		events.AddTrack();
		events.AddTrack();
		events.AddEvent(new TempoEvent(500000, 0), 0);
		events.AddEvent(new TempoEvent(1000000, 960), 0);
		events.AddEvent(new NoteOnEvent(1440, 1, 64, 100, 100), 1);
		events.AddEvent(new NoteOnEvent(480, 1, 62, 100, 100), 1);
		// A note-on with velocity 0 acts as a note-off in MIDI, and note 70 is absent from the
		// expected result.
		events.AddEvent(new NoteOnEvent(960, 1, 70, 0, 0), 1);
		events.AddEvent(new NoteOnEvent(0, 2, 60, 100, 100), 2);
		events.AddEvent(new NoteOnEvent(960, 2, 67, 100, 100), 2);
		for (int track = 0; track < 3; track++)
			events.AddEvent(new MetaEvent(MetaEventType.EndTrack, 0, 2000), track);
		events.PrepareForExport();
		MemoryStream stream = new MemoryStream();
		MidiFile.Export(stream, events);
		return stream.ToArray();
	}

	static List<NoteData> Load(byte[] bytes, out string error)
	{
		List<NoteData> result = null;
		string message = null;
		// result and message are read right after the call, so Load expects one of the callbacks
		// to run before LoadFileContent returns.
		NoteGeneration.LoadFileContent(bytes, Difficulty.Easy, notes => result = notes, e => message = e);
		error = message;
		return result;
	}

	[Fact]
	public void NotesComeBackInTimeOrderInSeconds()
	{
		string error;
		List<NoteData> notes = Load(Midi(), out error);
		Assert.Null(error);
		Assert.Equal(new[] { 60, 62, 67, 64 }, notes.Select(n => n.note));
		float[] times = { 0f, 0.5f, 1f, 2f };
		for (int i = 0; i < times.Length; i++)
			Assert.Equal(times[i], notes[i].time, 3);
	}

	[Fact]
	public void BytesThatAreNotMidiReachTheErrorCallback()
	{
		string error;
		List<NoteData> notes = Load(Encoding.ASCII.GetBytes("ID3 this is an mp3, not a MIDI file"), out error);
		Assert.Null(notes);
		Assert.False(string.IsNullOrEmpty(error));
	}
}
