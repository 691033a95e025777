/*
 * Static access point that forwards each call to the ThemesPool registered through Provide, so
 * level code can spawn themed ground, decorations and sticks without holding a reference to the
 * pool. Provide must run before any other member is used; ThemesPool calls it in Awake. Until then
 * the service field is null and every call throws a NullReferenceException.
 */
using Assets.Scripts.Level;

using UnityEngine;

namespace Assets.Scripts.Themes
{
    public class ThemesLocator
    {
        private static ThemesPool service;

        /// <summary>
        /// A later call replaces the earlier pool; only one service is held.
        /// </summary>
        public static void Provide(ThemesPool providedService)
        {
            service = providedService;
        }

        public static GameObject GetGround(GroundType groundType)
        {
            return service.GetGround(groundType);
        }

        public static GameObject GetGround(GroundType groundType, StageDataWithMesh stageData)
        {
            return service.GetGround(groundType, stageData);
        }
        
        public static GameObject GetGroundWithShadow(GroundType groundType)
        {
            return service.GetGroundWithShadow(groundType);
        }

        public static GameObject GetGroundWithShadow(GroundType groundType, StageDataWithMesh stageData)
        {
            return service.GetGroundWithShadow(groundType, stageData);
        }
        
        public static GameObject GetPreviousStageGround(GroundType groundType)
        {
            return service.GetPreviousStageGround(groundType);
        }
        
        public static GameObject GetStuff()
        {
            return service.GetStuff();
        }
        
        public static GameObject GetPreviousStageStuff()
        {
            return service.GetPreviousStageStuff();
        }
        
        /// <summary>
        /// Unlike the parameterless overload, this passes the given stage data straight to the
        /// pool's GetStuff, so the result depends on the argument rather than on the pool's stored
        /// previous stage.
        /// </summary>
        public static GameObject GetPreviousStageStuff(StageDataWithMesh stageData)
        {
            return service.GetStuff(stageData);
        }


        /// <summary>
        /// Uses the pool's default, so the background change flag is false.
        /// </summary>
        public static void ChangeStage()
        {
            service.ChangeStage();
        }
        
        public static bool IsCurrentTheme(StageType stageType)
        {
            return service.IsCurrentTheme(stageType);
        }

        public static GameObject GetSelfElumStick(CellSide cellSide, CellEdge cellEdge)
        {
            return service.GetSelfElumStick(cellSide, cellEdge);
        }

        public static StageDataWithMesh GetCurrentStageData()
        {
            return service.GetCurrentStageData();
        }

        public static StageDataWithMesh GetPreviousStageData()
        {
            return service.GetPreviousStageData();
        }
    }
}
