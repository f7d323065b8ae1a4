/*
 * A magic item that keeps one bullet circling its own transform at a fixed distance. Awake creates
 * the bullet once and places it Distance away against the item's right direction. Activate
 * initialises that bullet with the owner's clan and damage scaled by spellPower, and then enters
 * it. Update turns it around the pivot while both the item and the bullet are active. Deactivate
 * makes the bullet leave if it has not already done so.
 */
using UnityEngine;

public sealed class BulletRotator : MonoBehaviour, IMagicItem
{
    #region Serialized Fields
    
    [SerializeField] 
    MagicStat m_Damage;

    [SerializeField]
    Bullet BulletPrefab;
    
    [SerializeField] 
    float DegreesPerSec;
    
    [SerializeField] 
    float Distance;

    #endregion

    #region Properties
    Bullet m_BulletInstance;
    bool m_Inactive; 
    Transform m_Transform;
    #endregion
    #region Implementation of IMagicItem
    void IMagicItem.Activate(float spellPower)
    {
        Agent owner = GetComponentInParent<Agent>();
        m_BulletInstance.Init(owner.Clan, m_Damage.GetValue(spellPower),new BulletConfig.BulletData());
        m_BulletInstance.OnEnter();
        m_Inactive = false;
    }

    void IMagicItem.Deactivate()
    {
        // The bullet may already have left on its own, so OnLeave is called only while it is still
        // active.
        if (m_BulletInstance != null && !m_BulletInstance.IsInactive)
            m_BulletInstance.OnLeave();

        m_Inactive = true;
    }
    public Vector3 SetPosition
    {
        set
        {
            m_Transform.position = value;
        }
    }

    #endregion

    #region Unity Scripting API Functions
    void Awake()
    {
        m_Transform = this.transform;

        m_BulletInstance = Instantiate(BulletPrefab);
        m_BulletInstance.Transform.parent        = FlightController.BulletContainer;
        m_BulletInstance.Transform.position      = m_Transform.position + base.transform.right * -Distance;
        m_Inactive = true;
    }

    void Update()
    {
        if (m_Inactive)
            return;
        
        if(m_BulletInstance.IsInactive)
            return;

        // Turns about the z axis: at 90 degrees per second with a 0.1 s frame, the bullet moves 9
        // degrees.
        m_BulletInstance.transform.position =  RotatePointAroundPivot(m_BulletInstance.Transform.position , m_Transform.position, Quaternion.Euler(0, 0, DegreesPerSec*Time.deltaTime));
    }

    private Vector3 RotatePointAroundPivot(Vector3 point, Vector3 pivot, Quaternion angle)
    {
        // After the offset is rotated it is normalised and scaled back to Distance, so the radius
        // stays fixed even when the pivot moves.
        return angle * (point - pivot).normalized * Distance + pivot;
    }
    #endregion   
}
