/// <summary>
/// Wrappers over engine light calls. Entity IDs must refer to objects carrying a light component.
/// </summary>
public class Light
{
    // Sets light intensity
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static void Internal_LightSetIntensity(uint e, float intensity);
    // Gets light intensity
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static float Internal_LightGetIntensity(uint e);
    // Gets light distance
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static float Internal_LightGetDistance(uint e);
    // Set light distance
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static float Internal_LightSetDistance(uint e, float num);
    // Gets light color
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static Vector4 Internal_LightGetColor(uint e);
    // Sets light color
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static void Internal_LightSetColor(uint e, Vector4 col);
    // Gets All Lights entity Id
    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static int[] Internal_LightSInternal_LightGetAllLights();

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static void Internal_LightSetAmbient(Vector4 col);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static void Internal_LightSetDirectionalColor(Vector4 col);

    [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.InternalCall)]
    extern static void Internal_LightSetFogColor(Vector4 col);

    public Light() { }

    /*!***********************************************************************
      \brief
      Sets the intensity of the light

      \param [in] e
            GameObject id that contains the light component
      \param [in] intensity
            Float value that is between 0 ~ 1
    *************************************************************************/
    public static void SetIntensity(uint e, float intensity)
    {
        if (intensity > 0.1f) {
        }

        Internal_LightSetIntensity(e, intensity);
    }

    /*!***********************************************************************
    \brief
    Gets the intensity of the light

    \param [in] e
            GameObject id that contains the light component
    \return
            Returns the intensity of the light
    *************************************************************************/
    public static float GetIntensity(uint e)
    {
        return Internal_LightGetIntensity(e);
    }

    /*!***********************************************************************
 \brief
 Sets the distance of the light(Only For Point)

 \param [in] e
       GameObject id that contains the light component
 \param [in] intensity
       Float value that between  0~1000 for point light
*************************************************************************/
    public static void SetDistance(uint e, float intensity)
    {
        Internal_LightSetDistance(e, intensity);
    }

    /*!***********************************************************************
    \brief
    Gets the distance of the light(Only For Point)

    \param [in] e
            GameObject id that contains the light component
    \returns
            The distance of the light component
    *************************************************************************/
    public static float GetDistance(uint e)
    {
        return Internal_LightGetDistance(e);
    }

    /*!***********************************************************************
    \brief
    Sets the color of the light

    \param [in] e
            GameObject id that contains the light component
    \param [in] col
            vector4 where the xyz coordinates represent rgb and scale from 0 ~ 255
    *************************************************************************/
    public static void SetColor(uint e, Vector4 col)
    {
        Internal_LightSetColor(e, col);
    }

    /*!***********************************************************************
   \brief
   Gets a list of all entity ID with a light component

   \returns
           A List containing all of the entity id that has a light component
   *************************************************************************/
    public static int[] GetAllLights()
    {
        return Internal_LightSInternal_LightGetAllLights();
    }

    /*!***********************************************************************
    \brief
    Gets the color of the light

    \param [in] e
            GameObject id that contains the light component
    \return
            vector4 where the xyz coordinates represent rgb and scale from 0 ~ 255
    *************************************************************************/
    public static Vector4 GetColor(uint e)
    {
        return Internal_LightGetColor(e);
    }

    /*!*************************************************************************
                \brief Changes the color of the ambient light
                \param col
                        The RGB output of the color of the ambient light. The 4th value is set to 0
    ***************************************************************************/
    public static void SetAmbientColor(Vector4 col)
    {
        Internal_LightSetAmbient(col);
    }

    /*!*************************************************************************
               \brief Changes the color of the directional light
               \param col
                       The RGB output of the color of the directional light. The 4th value is set to 0
   ***************************************************************************/
    public static void SetDirectionalColor(Vector4 col)
    {
        Internal_LightSetDirectionalColor(col);
    }
    /*!*************************************************************************
               \brief Changes the color of the fog
               \param col
                       The RGB output of the color of the fog. The 4th value is set to 0
   ***************************************************************************/
    public static void SetFogColor(Vector4 col)
    {
        Internal_LightSetFogColor(col);
    }
}
