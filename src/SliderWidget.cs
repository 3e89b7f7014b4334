/*
 * Binds a UISlider to a stored numeric setting. Load reads a PlayerPrefs value under a prefixed
 * key and maps it into the slider's 0–1 range. OnSliderChange maps the slider position back into
 * the int or float range and shows it. ApplyChanges saves the value and writes it by reflection
 * into a static field named by className and parameterName. useFloats selects the int or float
 * fields in every one of these methods.
 */
using UnityEngine;
using System;
using System.Reflection;

public class SliderWidget : MonoBehaviour
{
	private UISlider slider;
	
	public string settingName = "SettingNameNotSet";
	public string className;
	public string parameterName;
	
	public float minFloat;
	public float maxFloat = 1.0f;
	public float currFloatValue;
	public int minInt;
	public int maxInt = 10;
	public int currIntValue;

	public bool useFloats;
	public float defaultFloat;
	public int defaultInt;
	
	public UILabel valueLabel;
	
	private string prefPrefix = "qx";

	void Awake()
	{
		Load();
	}

	void Load()
	{
		slider = GetComponent<UISlider>();
		
		if(useFloats)
		{
		    currFloatValue = PlayerPrefs.GetFloat(prefPrefix + settingName, defaultFloat);
			// Normalizes into 0–1: min 0, max 2 and stored 0.5 give 0.25.
			slider.sliderValue = (currFloatValue - minFloat) / (maxFloat - minFloat);
		}
		else
		{
			currIntValue = PlayerPrefs.GetInt(prefPrefix + settingName, defaultInt);
			slider.sliderValue = (float) (currIntValue - minInt) / (float) (maxInt - minInt);
		}

	    slider.ForceUpdate();
	}

	public void Reset()
	{
		slider = GetComponent<UISlider>();
		
		if(useFloats)
		{
		    currFloatValue = defaultFloat;
			slider.sliderValue = (currFloatValue - minFloat) / (maxFloat - minFloat);
		}
		else
		{
			currIntValue = defaultInt;
			slider.sliderValue = ((float) currIntValue - (float) minInt) / ((float) maxInt - (float) minInt);
		}

	    slider.ForceUpdate();
	}
	
	void OnSliderChange(float v)
	{
		if(useFloats)
		{
			currFloatValue = (maxFloat - minFloat) * v + minFloat;
			valueLabel.text = currFloatValue.ToString("0.0");
		}
		else
		{
			// The cast truncates: min 0, max 10 and v 0.57 give 5.7 and then 5, so only v of 1
			// reaches maxInt.
			currIntValue = (int) ((maxInt - minInt) * v + minInt);
			valueLabel.text = currIntValue.ToString("0.0");
		}
	}
	
	public void ApplyChanges()
	{	
		if (useFloats)
		{
			PlayerPrefs.SetFloat(prefPrefix + settingName, currFloatValue);
			// Without an assembly-qualified name, Type.GetType resolves only types in the calling
			// assembly or mscorlib.
			Type type = Type.GetType(className);
			
			if (type != null)
			{
			    FieldInfo field = type.GetField(parameterName);
				
			    if (field != null)
			    { 
			        // A null target works only for a static field, and the boxed float must be
			        // assignable to the field's type.
			        field.SetValue(null, currFloatValue);
			    }
				else
				{
					Debug.LogWarning("Couldn't find field for parameter " + parameterName + " on class " + className);
				}
			}
			else
			{
				Debug.LogWarning("Couldn't find type for class " + className);
			}
		}
		else {
			PlayerPrefs.SetInt(prefPrefix + settingName, currIntValue);
			Type type = Type.GetType(className);
			Debug.Log("Set field " + parameterName + " on class " + className);
			if (type != null)
			{
				FieldInfo field = type.GetField(parameterName);
				
				if (field != null)
				{ 
					field.SetValue(null, currIntValue);
				}
				else
				{
					Debug.LogWarning("Couldn't find field for parameter " + parameterName + " on class " + className);
				}
			}
			else
			{
				Debug.LogWarning("Couldn't find type for class " + className);
			}
		}
	}
}
