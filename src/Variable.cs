/*
 * Keeps a float in an asset; Set and Add raise ValueChanged only when the number changes, and at
 * startup InitializeVariables zeroes each non-persistant Variable under Resources/Variables.
 */
using System;
using System.Linq;
using UnityEngine;

[CreateAssetMenu(fileName = "Variable", menuName = "LorriTro/Variable", order = 0)]
public class Variable : ScriptableObject{

	public float value;
	public bool persistant;

	public System.Action ValueChanged;

	//Load all variables from Resources folder and clear ones that are not persistant
	[RuntimeInitializeOnLoadMethod]
	public static void InitializeVariables(){
		var vars = Resources.LoadAll<Variable>("Variables");
		foreach(var variable in vars){

			if(!variable.persistant){
				variable.value = 0;
			}
		}
	}

	public static Variable Get(string name){
		return Resources.Load<Variable>("Variables/" + name);
	}

	public float Value{
		get{return value;}
	}

	public void Add(float val){
		Set(value + val);
	}

	public void Set(float newval){
		// Equal values return early, so setting 3 over 3 raises no event.
		if(value == newval){
			return;
		}

		value = newval;
		
		if (ValueChanged != null)
			ValueChanged();
	}

}
