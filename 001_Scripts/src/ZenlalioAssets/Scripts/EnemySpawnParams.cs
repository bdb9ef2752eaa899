/*
 * Spawn request queued on Component_Enemy_Spawner: the enemy type to create and whether it is
 * pinged to investigate nearby or to aggro, both set only by the constructor.
 */
using System;

namespace ZenlalioAssets.Scripts
{
    public class EnemySpawnParams
    {
        public enum BackupType { INVESTIGATE,
            AGGRO}
        public enum Type { Contractor,
            Priest}

        public EnemySpawnParams(BackupType backupType, Type type)
        {
            m_backupType = backupType;
            m_type = type;
        }

        Type m_type;
        BackupType m_backupType;

        public Type type { get { return m_type; } }
        public BackupType backupType { get { return m_backupType; } }
    }
}
