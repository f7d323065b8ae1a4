/*
 * A ScriptableObject that holds the launch data for each bullet of a volley, together with a pool
 * of Bullet instances to spawn them from. InitBulletConfig must run first: it fills the pool from
 * a prefab and subscribes to each bullet's OnActorLeave, so a bullet that leaves goes back into
 * the queue. After that, SpawnBullets takes one pooled bullet for each non-null entry in _Bullets.
 * It places the bullet, picks its damage and rolls a critical hit, then initialises and starts it.
 */
using System.Collections.Generic;
using UnityEngine;
public sealed class BulletConfig : ScriptableObject
{
    #region ClassesAndEnums

    [System.Serializable]
    public class BulletData
    {
        [Range(-90, 360)] public int _LaunchAngle;     //dane dla startowego kąta lotu pocisku
        public float   _DropSpeed;                     //dane dla startowego wytracenia prędkośći pocisku
        public float   _Speed = 8;
    }

    #endregion

    #region Serialized Fields
    
        public BulletData[] _Bullets;                  //tablica pocisków

    #endregion

    #region Properties

        Queue<Bullet> m_BulletCache;                   //kolejny wyporzyczonych pocisków

    #endregion


    #region PublicFunctions

        public void InitBulletConfig(GameObject bulletPrefab, int countMultiplier = 1)
        {
            if (_Bullets == null)
            {
                Debug.LogWarning("_Bullets property is not set");
                return;
            }

            if (bulletPrefab == null)
            {
                Debug.LogWarning("bulletPrefab is null");
                return;
            }
            
            PrepareBulletCache(bulletPrefab, countMultiplier);
        }

        /// <summary>
        /// Fires one bullet for each non-null data entry. A null entry uses no pooled bullet.
        /// </summary>
        public void SpawnBullets(Vector3 position, Actor.ActorClan clan, WeaponBase.WeaponData weaponData, Agent target)
        {
            if (m_BulletCache == null)
            {
                Debug.LogWarning("You should call InitBulletCache(GameObject) first to setup BulletConfig");
                return;
            }

            for (int i = 0; i < _Bullets.Length; i++)
            {
                if (_Bullets[i] == null)
                    continue;

                SpawnBullet(position, clan, _Bullets[i], weaponData, ref m_BulletCache, target);
            }
        }

    #endregion


    #region PriviteFunctions
    
        static void SpawnBullet(Vector3 position, Actor.ActorClan clan, BulletData data, WeaponBase.WeaponData weaponData, ref Queue<Bullet> cache, Agent target)
        {
            // When the pool is empty, this one bullet is skipped with an error; bullets come back
            // only through OnBulletLeft.
            if (cache.Count == 0)
            {
                Debug.LogError("Cache for bullets is empty - consider its increasing: " + weaponData.Owner.name);
                return;
            }

            Bullet blt = cache.Dequeue();
            blt.Transform.position = position;

            // Explosive bullets take the weapon's range damage, and all other bullets take its
            // normal damage.
            var damage = blt is BulletExplosive
                ? weaponData.RangeDamage
                : weaponData.Damage;

            // Random.Range with ints excludes the upper bound, so the roll is 1 to 100: a
            // CriticalChance of 25 crits on 25 of the 100 values, turning 40 damage into 60.
            if (Random.Range(1, 101) <= weaponData.CriticalChance)
                damage *= 1.5f;

            blt.Init(clan, damage, data, target);
            
            // Bullets that are also magic items start through Activate with the weapon's spell
            // power instead of OnEnter.
            var magicItem = blt as IMagicItem;
            if(magicItem != null)
                magicItem.Activate(weaponData.SpellPower);
            else 
                blt.OnEnter();
        }


        void PrepareBulletCache(GameObject bulletPrefab, int countMultiplier)
        {
            // Three pooled bullets per data entry per unit of multiplier: 2 entries with a
            // multiplier of 10 give 60. A negative multiplier counts as positive, and zero leaves
            // the pool empty.
            var cacheSize = _Bullets.Length * Mathf.Abs(countMultiplier) * 3;
            m_BulletCache  = new Queue<Bullet>(cacheSize);

            for (; cacheSize > 0; cacheSize--)
            {
                GameObject bulletObject   = GameObject.Instantiate(bulletPrefab);
                Bullet bltScript  = bulletObject.GetComponent<Bullet>();

                if (bltScript == null)
                {
                    Debug.LogError("Assigned bullet prefab does not have a Bullet script component.");
                    // Stops filling the pool; the bullets already queued stay usable.
                    break;
                }

                bltScript.OnActorLeave            += OnBulletLeft;
                bltScript.Transform.parent        = FlightController.BulletContainer;
                m_BulletCache.Enqueue(bltScript);
            }
        }

        /// <summary>
        /// Returns a leaving bullet to the back of the pool, so it can be reused by a later spawn.
        /// </summary>
        void OnBulletLeft(Actor actor)
        {
            m_BulletCache.Enqueue(actor as Bullet);
        }

    #endregion
}
