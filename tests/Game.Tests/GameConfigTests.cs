/*
 * Checks GAME_CONFIG.CreateConfig, which builds the static GAME_CONFIG.config list from the Phases
 * remote value. Each phase's comma-separated strings become four-entry arrays, and the phases keep
 * the order of the data array. Empty text, text that is not JSON, or an unknown stage type makes
 * it fall back to eight built-in stages. SetPhases writes the value straight into RemoteDict, so
 * these tests never boot the game.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

public class GameConfigTests : FreshEngine
{
	/// <summary>
	/// This is the fallback order; the indexes of GAME_CONFIG.config follow it.
	/// </summary>
	static readonly GAME_STAGE[] BuiltIn =
	{
		GAME_STAGE.Normal, GAME_STAGE.Stretch, GAME_STAGE.Timing, GAME_STAGE.NonStop,
		GAME_STAGE.Aiming, GAME_STAGE.Relax, GAME_STAGE.HyperJump, GAME_STAGE.Switching
	};

	/// <summary>
	/// A RemoteCfg is created only when the static instance is null, as it is after FreshEngine
	/// resets the statics. InitRemoteConfig fills RemoteDict before the Phases entry is
	/// overwritten.
	/// </summary>
	void SetPhases(string phases)
	{
		if (RemoteCfg.instance == null)
		{
			RemoteCfg.instance = new GameObject("RemoteCfg").AddComponent<RemoteCfg>();
			RemoteCfg.instance.InitRemoteConfig();
		}
		RemoteCfg.instance.RemoteDict[RemoteCfg.Key.Phases] = phases;
	}

	[Fact]
	public void ValidPhasesAreUsed()
	{
		// Magnet comes first, and its blockSize holds a fraction, "0.5".
		SetPhases("{\"data\":[" +
			"{\"type\":\"Magnet\",\"length\":\"1,2,3,4\",\"blockSize\":\"0.5,1,1,1\",\"distanceVertical\":\"8,8,8,8\",\"distanceHorizontal\":\"9,10,11,12\",\"probabilityMoving\":\"0,10,20,30\"}," +
			"{\"type\":\"Relax\",\"length\":\"3,3,3,3\",\"blockSize\":\"3,3,3,3\",\"distanceVertical\":\"8,8,8,8\",\"distanceHorizontal\":\"0,0,0,0\",\"probabilityMoving\":\"0,0,0,0\"}]}");
		GAME_CONFIG.CreateConfig();
		Assert.Equal(new[] { GAME_STAGE.Magnet, GAME_STAGE.Relax }, GAME_CONFIG.config.Select(c => c.type));
		GAME_CONFIG first = GAME_CONFIG.config[0];
		Assert.Equal(new[] { 1, 2, 3, 4 }, first.length);
		Assert.Equal(new[] { 0.5f, 1f, 1f, 1f }, first.blockSize);
		Assert.Equal(new[] { 9f, 10f, 11f, 12f }, first.distanceHorizontal);
		Assert.Equal(new[] { 0, 10, 20, 30 }, first.probabilityMoving);
	}

	[Fact]
	public void DecimalsReadTheSameInACommaDecimalCulture()
	{
		SetPhases("{\"data\":[{\"type\":\"Aiming\",\"length\":\"4,5,6,7\",\"blockSize\":\"0.8,0.7,0.6,0.5\",\"distanceVertical\":\"8,8,8,8\",\"distanceHorizontal\":\"10.5,12,14,16\",\"probabilityMoving\":\"0,20,50,70\"}]}");
		CultureInfo culture = CultureInfo.CurrentCulture;
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			// Only CreateConfig runs under de-DE. The culture is restored before the asserts
			// compare floats.
			GAME_CONFIG.CreateConfig();
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
		// Under a comma culture, "0.8" and "10.5" would misparse if the parse used the current
		// culture.
		Assert.Equal(new[] { 0.8f, 0.7f, 0.6f, 0.5f }, GAME_CONFIG.config[0].blockSize);
		Assert.Equal(new[] { 10.5f, 12f, 14f, 16f }, GAME_CONFIG.config[0].distanceHorizontal);
	}

	[Theory]
	[InlineData("")]
	[InlineData("not json")]
	[InlineData("{\"data\":[{\"type\":\"NoSuchStage\",\"length\":\"1\",\"blockSize\":\"1\",\"distanceVertical\":\"1\",\"distanceHorizontal\":\"1\",\"probabilityMoving\":\"1\"}]}")]
	public void InvalidPhasesFallBackToTheEightBuiltInStages(string phases)
	{
		SetPhases(phases);
		GAME_CONFIG.CreateConfig();
		Assert.Equal(BuiltIn, GAME_CONFIG.config.Select(c => c.type));
		// Index 7, Switching, has the built-in lengths 2, 4, 6 and 8.
		Assert.Equal(new[] { 2, 4, 6, 8 }, GAME_CONFIG.config[7].length);
	}
}
