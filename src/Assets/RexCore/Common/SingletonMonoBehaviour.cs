/*
 * Gives a MonoBehaviour type one shared instance: Instance finds and caches the first object of
 * type T, and Awake destroys any other copy of the component.
 */
using UnityEngine;


public class SingletonMonoBehaviour <T> : MonoBehaviour where T : MonoBehaviour
{
    private static T m_Instance;

    public static T Instance
    {
        get
        {
            if (m_Instance == null) {
                m_Instance = FindObjectOfType(typeof(T)) as T;
            }

            return m_Instance;
        }
    }

    protected void Awake(){
        CheckInstance();
        ChildAwake();
    }

    /// <summary>
    /// Subclasses put their start-up code here. It also runs on a duplicate, because Destroy takes
    /// effect later.
    /// </summary>
    protected virtual void ChildAwake(){
    }

    protected bool CheckInstance()
    {
        if(this == Instance){
            return true;
        }
        else{
            Destroy(this);
            return false;
        }
    }
}
