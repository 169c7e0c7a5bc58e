using UnityEngine;

namespace LorreNix.PlatformPackage.StaticVR
{
    /// <summary>
    /// Class to simplify access to advanced platforms inputs.
    /// </summary>
    [System.Serializable]
    public class StaticVR_Inputs
    {
        public void Tare()
        {
            StaticVR_Manager.GetUserSettings().LeftBaseline = StaticVR_Manager.GetLeftPlatformTickInformation(true);
            StaticVR_Manager.GetUserSettings().RightBaseline = StaticVR_Manager.GetRightPlatformTickInformation(true);

            Solvira.Correctif.Tare.Save(StaticVR_Manager.GetUserSettings());
        }

        /// <summary>
        /// Get weight on both platforms in kilograms
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetWeight(bool smooth) // Get the two platforms weight in kilograms ( based on the tared weight)
        {
            return GetTotalWeight(smooth);
        }

        /// <summary>
        /// Get both platforms total weight in kilograms.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetTotalWeight(bool smooth) // Get the two platforms weight in kilograms ( based on the tared weight)
        {
            return GetLeftWeight(smooth) + GetRightWeight(smooth);
        }

        /// <summary>
        /// Get the weight on the left platform in kilograms.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetLeftWeight(bool smooth) // Get the left platform weight in kilograms ( based on the tared weight)
        {
            return GetLeftFrontWeight(smooth) + GetLeftRearWeight(smooth); ;
        }

        /// <summary>
        /// Get the weight on the right platform in kilograms.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRightWeight(bool smooth) // Get the right platform weight in kilograms ( based on the tared weight)
        {
            return GetRightFrontWeight(smooth) + GetRightRearWeight(smooth); ;
        }

        /// <summary>
        /// Get the weight on the front sensors of both platforms in kilograms
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetFrontWeight(bool smooth) // Get the weight on both platform front part in kilograms ( based on the tared weight)
        {
            return GetLeftFrontWeight(smooth) + GetRightFrontWeight(smooth);
        }

        /// <summary>
        /// Get the weight on the rear sensors of both platforms in kilograms
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRearWeight(bool smooth) // Get the weight on both platform rear part in kilograms ( based on the tared weight)
        {
            return GetLeftRearWeight(smooth) + GetRightRearWeight(smooth);
        }

        /// <summary>
        /// Percentage of weight on the left part of the platforms.  
        /// Reading: 1 is all the weight on the left platform; 0 is all the weight on the right one.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetLeftPercentage(bool smooth) // Get the percentage of the total weight on the left platform. 1 is all the weight on the left platform; 0 is all the weight on the right one.
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
            {
                return 0.0f;
            }
            else
            {
                return GetLeftWeight(smooth) / GetTotalWeight(smooth);
            }
        }
        /// <summary>
        /// Percentage of weight on the right part of the platforms.  
        /// Reading: 1 is all the weight on the right platform; 0 is all the weight on the left one.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRightPercentage(bool smooth) // Get the percentage of the total weight on the right platform. 1 is all the weight on the right platform; 0 is all the weight on the left one.
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
            {
                return 0.0f;
            }
            else
            {
                return GetRightWeight(smooth) / GetTotalWeight(smooth);
            }
        }

        /// <summary>
        /// Percentage of weight on the front part of the platforms.  
        /// Reading: 1 is all the weight on the front platform; 0 is all the weight on the rear one.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetFrontPercentage(bool smooth) // Get the percentage of the total weight on the front part of the two platforms. 1 is all the weight on the front platform; 0 is all the weight on the rear one.
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
            {
                return 0.0f;
            }
            else
            {
                return GetFrontWeight(smooth) / GetTotalWeight(smooth);
            }
        }

        /// <summary>
        /// Percentage of weight on the rear part of the platforms.  
        /// Reading: 1 is all the weight on the rear platform; 0 is all the weight on the front one.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRearPercentage(bool smooth) // Get the percentage of the total weight on the rear part of the two platforms. 1 is all the weight on the rear platform; 0 is all the weight on the front one.
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight)
            {
                return 0.0f;
            }
            else
            {
                return GetRearWeight(smooth) / GetTotalWeight(smooth);
            }
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the front left side, on the left platform.
        /// </summary>
        public float GetLeftFrontLeftWeight(bool smooth) // Get the left platform front left weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_FrontLeft;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the front right side, on the left platform.
        /// </summary>
        public float GetLeftFrontRightWeight(bool smooth) // Get the left platform front right weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_FrontRight;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the rear left side, on the left platform.
        /// </summary>
        public float GetLeftRearLeftWeight(bool smooth) // Get the left platform rear left weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_RearLeft;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the rear right side, on the left platform.
        /// </summary>
        public float GetLeftRearRightWeight(bool smooth) // Get the left platform rear right weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetLeftPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().LeftBaseline).value_RearRight;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the front left side, on the right platform.
        /// </summary>
        public float GetRightFrontLeftWeight(bool smooth) // Get the right platform front left weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_FrontLeft;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the front right side, on the right platform.
        /// </summary>
        public float GetRightFrontRightWeight(bool smooth) // Get the right platform front right weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_FrontRight;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the rear left side, on the right platform.
        /// </summary>
        public float GetRightRearLeftWeight(bool smooth) // Get the right platform rear left weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_RearLeft;
        }

        /// <summary>
        /// Returns the value measured by the sensor located on the rear right side, on the right platform.
        /// </summary>
        public float GetRightRearRightWeight(bool smooth) // Get the right platform rear right weight in kilograms ( based on the tared weight)
        {
            return (StaticVR_Manager.GetRightPlatformTickInformation(smooth) - StaticVR_Manager.GetUserSettings().RightBaseline).value_RearRight;
        }

        /// <summary>
        /// Weight perceived in the two left side sensors of the left platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetLeftLeftWeight(bool smooth) // Get the left platform left weight in kilograms ( based on the tared weight)
        {
            return GetLeftFrontLeftWeight(smooth) + GetLeftRearLeftWeight(smooth);
        }

        /// <summary>
        /// Weight perceived in the two right side sensors of the left platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetLeftRightWeight(bool smooth) // Get the left platform right weight in kilograms ( based on the tared weight)
        {
            return GetLeftFrontRightWeight(smooth) + GetLeftRearRightWeight(smooth);
        }

        /// <summary>
        /// Weight perceived in the two front sensors of the left platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetLeftFrontWeight(bool smooth) // Get the left platform front weight in kilograms ( based on the tared weight)
        {
            return GetLeftFrontLeftWeight(smooth) + GetLeftFrontRightWeight(smooth);
        }

        /// <summary>
        /// Weight perceived in the two rear sensors of the left platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetLeftRearWeight(bool smooth) // Get the left platform rear weight in kilograms ( based on the tared weight)
        {
            return GetLeftRearLeftWeight(smooth) + GetLeftRearRightWeight(smooth);
        }

        /// <summary>
        /// Weight perceived in the two left side sensors of the right platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRightLeftWeight(bool smooth) // Get the right platform left weight in kilograms ( based on the tared weight)
        {
            return GetRightFrontLeftWeight(smooth) + GetRightRearLeftWeight(smooth);
        }

        /// <summary>
        /// Weight perceived in the two right side sensors of the right platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRightRigthWeight(bool smooth) // Get the right platform right weight in kilograms ( based on the tared weight)
        {
            return GetRightFrontRightWeight(smooth) + GetRightRearRightWeight(smooth);
        }

        /// <summary>
        /// Weight perceived in the two front sensors of the right platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRightFrontWeight(bool smooth) // Get the right platform front weight in kilograms ( based on the tared weight)
        {
            return GetRightFrontLeftWeight(smooth) + GetRightFrontRightWeight(smooth);
        }
        /// <summary>
        /// Weight perceived in the two rear sensors of the right platform.
        /// Measured in kg.
        /// </summary>
        /// <returns>
        /// Weight displaced in kilograms.
        /// </returns>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public float GetRightRearWeight(bool smooth) // Get the right platform rear weight in kilograms ( based on the tared weight)
        {
            return GetRightRearLeftWeight(smooth) + GetRightRearRightWeight(smooth);
        }

        /// <summary>
        /// Return the center of pressure of the left platform.
        /// Returns (0.5,0.5) if the weight on the platform is under 2Kg.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public Vector2 GetLeftCenterOfPressure(bool smooth) // Return the center of pressure of the left platform. (0.5,0.5) is returned if the weight on the platform is under 2Kg
        {
            if (GetLeftWeight(smooth) < 2.0f)
            {
                return new Vector2(0.5f, 0.5f);
            }
            else
            {
                return new Vector2(Mathf.Clamp01(GetLeftRightWeight(smooth) / GetLeftWeight(smooth)), Mathf.Clamp01(GetLeftFrontWeight(smooth) / GetLeftWeight(smooth)));
            }
        }

        /// <summary>
        /// Return the center of pressure of the right platform
        /// Returns (0.5,0.5) if the weight on the platform is under 2Kg.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public Vector2 GetRigthCenterOfPressure(bool smooth) // Return the center of pressure of the right platform. (0.5,0.5) is returned if the weight on the platform is under 2Kg
        {

            if (GetRightWeight(smooth) < 2.0f)
            {
                return new Vector2(0.5f, 0.5f);
            }
            else
            {
                return new Vector2(Mathf.Clamp01(GetRightRigthWeight(smooth) / GetRightWeight(smooth)), Mathf.Clamp01(GetRightFrontWeight(smooth) / GetRightWeight(smooth)));
            }
        }

        /// <summary>
        /// Returns the center of pressure accross the two platforms.
        /// Returns (0.5,0.5) if the weight on the platform is under 2Kg
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public Vector2 GetGlobalCenterOfPressure(bool smooth) // Return the center of pressure of the two cumulated platforms. (0.5,0.5) is returned if the weight on the platform is under 2Kg
        {
            if (GetTotalWeight(smooth) < 2.0f)
            {
                return new Vector2(0.5f, 0.5f);
            }
            Vector2 leftCenter = GetLeftCenterOfPressure(smooth);
            Vector2 rightCenter = GetRigthCenterOfPressure(smooth);
            Vector2 platformSize = StaticVR_Manager.GetPlatformsSize();
            Vector2 allPlatformSize = (StaticVR_Manager.GetPlatformsSize() + StaticVR_Manager.GetPlatformsGap());


            Vector2 leftPivot = new Vector2(leftCenter.x * (platformSize.x / allPlatformSize.x), leftCenter.y * (platformSize.y / allPlatformSize.y));
            Vector2 rightPivot = new Vector2((allPlatformSize.x - platformSize.x + rightCenter.x * platformSize.x) / allPlatformSize.x, (rightCenter.y * platformSize.y + (allPlatformSize.y - platformSize.y)) / allPlatformSize.y);

            Vector2 weightedCenter = ((leftPivot * GetLeftWeight(smooth)) + (rightPivot * GetRightWeight(smooth))) / GetTotalWeight(smooth);
            return new Vector2(Mathf.Clamp01(weightedCenter.x), Mathf.Clamp01(weightedCenter.y));
        }

        /// <summary>
        /// Returns the vector from the center of both platforms combinaison to the center of pressure.
        /// </summary>
        /// <param name="smooth">If true, the weight value will be smoothed over the last few values. Use this method with a unique boolean if you combine several weights</param>
        public Vector2 GetAxis(bool smooth)
        {
            if (GetTotalWeight(smooth) < StaticVR_Manager.GetUserSettings().minimalWeight && StaticVR_Manager.GetState() == StaticVR_Manager.PlatformState.AllPlatformsReading || StaticVR_Manager.instance == null)
            {
                return Vector2.zero;
            }
            Vector2 centeredCenterOfPressure = GetGlobalCenterOfPressure(smooth) * 2.0f - Vector2.one;

            if (StaticVR_Manager.instance.CurrentPlatformModel == Model.MotionVR) centeredCenterOfPressure = Vector2.Scale(centeredCenterOfPressure, StaticVR_Manager.MotionVRFactor);

            Vector2 sensitiveCenteredCenter = new Vector2(Mathf.Clamp(StaticVR_Manager.instance.sensitivity * centeredCenterOfPressure.x, -1.0f, 1.0f), Mathf.Clamp(StaticVR_Manager.instance.sensitivity * centeredCenterOfPressure.y, -1.0f, 1.0f));

            return new Vector2(Mathf.Clamp(sensitiveCenteredCenter.x, -1.0f, 1.0f), Mathf.Clamp(sensitiveCenteredCenter.y, -1.0f, 1.0f));
        }
    }
}
