/*
 * Keeps a registry of single component instances that persist across scene loads. Instances are
 * stored in a static dictionary keyed by type. GetInstance looks up typeof(T) and returns null
 * when no instance has been registered. Registration happens only through SingletonFailure, which
 * this base class never calls on its own.
 */
using System.Collections.Generic;
using System;

/// <summary>
/// Singleton
/// Required format:
///
/// public class SomeManager: Singleton<SomeManager>
/// {
/// protected SomeManager()     {    }
/// }
///
/// </summary>
public abstract class Singleton<T> : CommonBehaviour where T : CommonBehaviour
{
    #region Overrides of MonoBehaviour to implement Singleton

    /// <summary>
    /// A generic class has its static fields once per closed type, so each Singleton&lt;T&gt; has
    /// its own dictionary, holding at most the key typeof(T).
    /// </summary>
    protected static Dictionary<Type, T> instances = new Dictionary<Type, T>();

    public static T GetInstance
    {
        get
        {
            var t = typeof (T);

            if ( instances.ContainsKey( t ) )
            {
                return instances[t];
            }
            else
            {
                return (T) (object) null;
            }
        }
    }

    /// <summary>
    /// Returns true when this object must not go on: its runtime type is not T, or another instance
    /// is already registered, in which case this game object is destroyed. The first valid caller
    /// is kept across scene loads and registered, and later calls from it return false.
    /// </summary>
    protected bool SingletonFailure()
    {
        var t = typeof (T);

        if ( t != GetType() )
        {
            PrintDebug( "Singleton type (" + t + ") is wrong... try extending Singlton<" + GetType() + "> instead" );
            return true;
        }

        PrintDebug( "setting instances["+GetType()+"] to" + name + ">" );
        if ( instances.ContainsKey( GetType() ) )
        {
            if ( this != instances[GetType()] )
            {
                Destroy( gameObject );
                return true;
            }
        }
        else
        {
            DontDestroyOnLoad( gameObject );

            var thisType = GetType();
            // Stores the first T component on this game object, which is this component unless
            // another T sits on the same object.
            instances.Add( thisType, GetComponent<T>() );
        }

        return false;
    }


    #endregion Overrides of MonoBehaviour to implement Singleton
}
