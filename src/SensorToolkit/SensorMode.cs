using UnityEngine;


namespace SensorToolkit
{
    /// <summary>
    /// A global setting that defines how all sensors search for targets.
    /// <para>Finding objects by collider is more powerful but costly, 
    /// by rigidbody is faster but only finds rigidbodies.</para>
    /// </summary>
    public enum SensorMode
    {

        /// <summary>
        /// Colliders is 0 and is the default mode.
        /// </summary>
        Colliders, RigidBodies
    }

}
