// Stand-in for the state-machine library (HutongGames.PlayMaker) that drives the game's vehicles:
// state machines with named variables and states of actions. Nothing runs the states here; the game
// stand-in and the mod read and write their variables and actions.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace HutongGames.PlayMaker
{
    /// <summary>
    /// Nothing runs here: in PlayMaker an enabled state machine enters its states and runs their
    /// actions, while these only hold a name, states and variables for others to read and write.
    /// </summary>
    public class PlayMakerFSM : MonoBehaviour
    {
        public string FsmName;
        public FsmState[] FsmStates = new FsmState[0];
        public FsmVariables FsmVariables = new FsmVariables();
    }

    public class PlayMakerGlobals
    {
        public static readonly PlayMakerGlobals Instance = new PlayMakerGlobals();
        public FsmVariables Variables = new FsmVariables();
    }

    public class FsmState
    {
        public string Name;
        public FsmStateAction[] Actions = new FsmStateAction[0];

        public override string ToString() => Name + " [" + string.Join(", ", Actions.Select(a => a.ToString())) + "]";
    }

    public class FsmStateAction
    {
        public override string ToString() => GetType().Name + string.Concat(GetType().GetFields().Select(f => " " + f.Name + "=" + f.GetValue(this)));
    }

    public class FsmVariables
    {
        public readonly List<NamedVariable> Variables = new List<NamedVariable>();

        public static FsmVariables GlobalVariables => PlayMakerGlobals.Instance.Variables;

        public FsmBool FindFsmBool(string name) => Find<FsmBool>(name);
        public FsmFloat FindFsmFloat(string name) => Find<FsmFloat>(name);
        public FsmString FindFsmString(string name) => Find<FsmString>(name);
        public FsmGameObject FindFsmGameObject(string name) => Find<FsmGameObject>(name);
        public FsmFloat GetFsmFloat(string name) => Find<FsmFloat>(name);
        public FsmInt GetFsmInt(string name) => Find<FsmInt>(name);

        T Find<T>(string name) where T : NamedVariable => Variables.OfType<T>().FirstOrDefault(v => v.Name == name);

        public override string ToString() => string.Join(", ", Variables);
    }

    public abstract class NamedVariable
    {
        public string Name;

        public override string ToString() => (Name == null ? "" : Name + "=") + GetType().GetField("Value").GetValue(this);
    }

    public class FsmBool : NamedVariable
    {
        public bool Value;

        public static implicit operator FsmBool(bool value) => new FsmBool { Value = value };
    }

    public class FsmFloat : NamedVariable
    {
        public float Value;

        public static implicit operator FsmFloat(float value) => new FsmFloat { Value = value };
    }

    public class FsmInt : NamedVariable
    {
        public int Value;
    }

    public class FsmString : NamedVariable
    {
        public string Value;

        public static implicit operator FsmString(string value) => new FsmString { Value = value };
    }

    public class FsmGameObject : NamedVariable
    {
        public GameObject Value;
    }
}

namespace HutongGames.PlayMaker.Actions
{
    public class FloatOperator : FsmStateAction
    {
        public FsmFloat float2;
    }

    public class SetStringValue : FsmStateAction
    {
        public FsmString stringValue;
    }

    public class StringCompare : FsmStateAction
    {
        public FsmString compareTo;
    }

    public class FloatCompare : FsmStateAction
    {
        public FsmFloat float2;
    }
}
