/*
 * A ScriptableObject that steps through a list of BulletConfigs and fires each one _StackSize
 * times before moving on. InitFireConfig must run first: it makes a runtime BulletConfig for each
 * wrapper that shares the asset's bullet data, and pre-fills its pool, ten times larger for the
 * player. Each SpawnBullets call fires one volley from the current config, scaled by that config's
 * damage reduction and aimed at targets in turn. It returns true once the sequence wraps back to
 * the start. OnDestroy destroys the runtime copies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public sealed class FireConfig : ScriptableObject
{
    #region ClassesAndEnums

    [Serializable]
    public class BulletConfigWrapper
    {
        public BulletConfig _BulletConfig;

        [Range(0, 100)]
        public float _DamageReduction;

        /// <summary>
        /// Number of SpawnBullets calls in a row that use this config before the next one takes
        /// over.
        /// </summary>
        public int   _StackSize = 1;
    }

    #endregion


    #region Serializable Fields
    
        /// <summary>
        /// Raised at the start of every cycle through the configurations, not only the first.
        /// </summary>
        public Action OnFirstFire;

        public BulletConfigWrapper[] _BulletConfigurations;  //tablica BulletConfig

    #endregion

    #region SharedProperties

        public int Length
        {
            get { return _BulletConfigurations != null ? _BulletConfigurations.Length : 0;}
        }

    #endregion

    #region Properties

        /// <summary>
        /// The stack and config cursors carry over between calls. targetIndex is never reset and is
        /// only ever taken modulo the target count.
        /// </summary>
        int stackIndex;
        int targetIndex;
        int configIndex;

        BulletConfig[] m_BulletConfInstance;

    #endregion

    #region UnityFunctions
        
        void OnDestroy()
        {
            if (m_BulletConfInstance == null)
                return;

            foreach (var config in m_BulletConfInstance)
            {
                if (config == null)
                    continue;

                Destroy(config);
            }
        }

    #endregion

    #region PublicFunctions

        public void InitFireConfig(GameObject bulletPrefab, bool isPlayer)
        {
            if (_BulletConfigurations == null)
            {
                Debug.LogWarning("No bullet configuration found");
                return;
            }

            m_BulletConfInstance = new BulletConfig[_BulletConfigurations.Length];
            for (int i = 0; i < _BulletConfigurations.Length; i++)
            {
                var conf = _BulletConfigurations[i];
                if (conf == null || conf._BulletConfig == null)
                    continue;

                m_BulletConfInstance[i]        = CreateInstance<BulletConfig>();
                m_BulletConfInstance[i]._Bullets    = conf._BulletConfig._Bullets;
            
                // Pool size for 2 bullet entries with a stack of 3 for the player: 2 × 30 × 3 =
                // 180.
                m_BulletConfInstance[i].InitBulletConfig(bulletPrefab, conf._StackSize * (isPlayer ? 10 : 1));
            }
        }
        
        public bool SpawnBullets(Vector3 position, Actor.ActorClan clan, WeaponBase.WeaponData weaponData, List<Agent> targets)
        {
            if (_BulletConfigurations == null || _BulletConfigurations.Length == 0)
                return false;

            if (configIndex < 0)
                configIndex = 0;

            if (stackIndex < 0)
                stackIndex = 0;

            if(configIndex == 0 && stackIndex == 0 && OnFirstFire != null)
                OnFirstFire();
            
            // A wrapper with no BulletConfig fires nothing and passes straight to the next config.
            if (_BulletConfigurations[configIndex]._BulletConfig != null)
            {
                // This scales the caller's weaponData for this shot, e.g. a reduction of 20 turns 50
                // damage into 40; the damage is given back after the shot.
                float damage = weaponData.Damage;
                weaponData.Damage *= (100 - _BulletConfigurations[configIndex]._DamageReduction) * 0.01f;
                Agent target = null;
                if (targets != null && targets.Count > 0)
                    target = targets[targetIndex++ % targets.Count];

                m_BulletConfInstance[configIndex].SpawnBullets(position, clan, weaponData, target);
                weaponData.Damage = damage;
                stackIndex++;

                // With stack sizes of 2 and 1: call 1 fires config 0 and returns false; call 2
                // fires config 0, moves on and returns false; call 3 fires config 1, wraps and
                // returns true.
                if (stackIndex < _BulletConfigurations[configIndex]._StackSize)
                    return false;
            }

            stackIndex = 0;
            configIndex++;
            
            if (configIndex >= _BulletConfigurations.Length)
            {
                configIndex = 0;
                return true;
            }

            return false;
        }

    #endregion
}
