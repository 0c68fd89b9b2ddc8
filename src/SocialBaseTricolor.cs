using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;

/// <summary>
/// Reports signed-in and cloud save as always on; subclasses override IsSignIn with the real state.
/// </summary>
public class SocialBaseTricolor : SocialBase
{
	public override bool IsSignIn()
	{
		return true;
	}
	
	public override string Name()
	{
		return "SocialBaseTricolor";
	}
	
	public override bool IsCloudSaveEnabled()
	{
		return true;
	}

    protected override void Awake()
    {
        base.Awake();
        NorviDexSaveManager.Init();
    }

	public override IEnumerator SaveToCloud(bool force)
	{
		// Cleared before the upload starts, so a save requested during the upload sets it again
		// and runs after it.
		needSave = false;
		yield return NorviDexSaveManager.SaveToCloud(force);
	}

	/// <summary>
	/// The cloud is the game's save service, so there is nothing to load before the login. Its save
	/// goes to CheckAndSetProfile: forced it replaces the profile, else another device's or
	/// profile's save asks the person.
	/// </summary>
	public override IEnumerator LoadFromCloud(bool force = false)
	{
		if (!JcLoginServiceWorker.IsConnected)
			yield break;
		NorviDexSaveLoader loader = new NorviDexSaveLoader();
		yield return loader;
		if (loader.save != null)
			yield return StartCoroutine(CheckAndSetProfile(loader.save, false, force));
	}
}
