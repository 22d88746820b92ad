/*
 * Makes a requirement pass or fail by comparing a Variable asset's value with a fixed number, and
 * asks its parent objects to Invalidate whenever that Variable changes.
 */
using UnityEngine;
using UnityEngine.SceneManagement;


namespace LORRITRO.Unlockables{
	public class VariableRequirement : MonoBehaviour, IRequirement {
		public Variable variable;

		public RequirementOperator _operator;

		public float value;


		public bool Check(){
			switch(_operator){
				case RequirementOperator.LessEquals:
					return variable.value <= value;
				case RequirementOperator.GreaterEquals:
					return variable.value >= value;
				case RequirementOperator.Equals:
					return variable.value == value;
			}

			// Operators not handled above make the check fail.
			return false;
		}

		public override string ToString(){
			return variable.name + " " + _operator  + " " + value;
		}


		void Start () {
			// The Variable asset outlives this object, so the handler is removed again in OnDestroy.
			variable.ValueChanged += VariableChanged;
		}

		void OnDestroy () {
			variable.ValueChanged -= VariableChanged;
		}

		void VariableChanged () {
			// Goes to this object and its ancestors; none of them needs an Invalidate method.
			SendMessageUpwards("Invalidate", SendMessageOptions.DontRequireReceiver);
		}
	}
}
