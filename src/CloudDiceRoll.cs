using System.Collections.Generic;

/// <summary>
/// A tunable dice roll. The outcomes and weights given in the collection initializer are the
/// default; the remote settings may replace them under its key with two arrays of the same
/// length, e.g. "coinsOnEnemyRoll": {"weights": [30, 70], "outcomes": [0, 1]}.
/// </summary>
public class CloudDiceRoll<T> : DiceRoll<T>
{
	private string key;

	public CloudDiceRoll(string key)
	{
		this.key = key;
	}

	/// <summary>
	/// Rolls the remote outcomes when there are usable ones (all weights above zero), else the
	/// default ones.
	/// </summary>
	public new T Roll()
	{
		FetchSettings settings = FetchSettings.GetInstance;
		if (settings != null)
		{
			List<float> weights = settings.GetListSetting<float>(null, key, "weights");
			List<T> outcomes = settings.GetListSetting<T>(null, key, "outcomes");
			if (weights != null && outcomes != null && weights.Count > 0 && weights.Count == outcomes.Count && !weights.Exists(w => w <= 0f))
			{
				DiceRoll<T> cloudRoll = new DiceRoll<T>();
				for (int i = 0; i < weights.Count; i++)
				{
					cloudRoll.AddOutcome(weights[i], outcomes[i]);
				}
				return cloudRoll.Roll();
			}
		}
		return base.Roll();
	}
}
