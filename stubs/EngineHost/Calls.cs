// Engine stand-in: the bodies of the InternalCall externs the scripts reach, one nested class per script class, over Engine's state.
using System;
using System.Linq;
using System.Reflection;
using static EngineHost.MonoRuntime;

namespace EngineHost
{
    /// <summary>
    /// Each method has the name and shape of an extern (strings, arrays and objects as Mono pointers) and is
    /// registered for it by MonoRuntime.RegisterAll. Calls on an entity that does not exist do nothing and read as
    /// defaults.
    /// </summary>
    static class Calls
    {
        static Entity E(uint e) { return Engine.Get(e) ?? new Entity { Id = Engine.None, Name = "" }; }

        static class Audio
        {
            static void Internal_AudioPlay1Shot(IntPtr mn) { Engine.Event("play1shot " + Str(mn)); }
            static void Internal_AudioPlay3DSfx(uint e, IntPtr sfxGroup, float scaleVol, IntPtr specialAudioGroup, bool stopCurrent)
            {
                Engine.Event("sfx " + Str(sfxGroup) + " on " + e + " x" + scaleVol + (stopCurrent ? " (stops current)" : ""));
            }
            static int Internal_AudioCreateEvent(IntPtr eventName, bool toPlay)
            {
                int id = Engine.nextAudioEvent++;
                Engine.AudioEvents[id] = new AudioEvent { Name = Str(eventName), Playing = toPlay };
                return id;
            }
            static int Internal_AudioReleaseEvent(int id) { return Engine.AudioEvents.Remove(id) ? 0 : -1; }
            static void Internal_AudioPlayEvent(int id) { if (Engine.AudioEvents.TryGetValue(id, out AudioEvent ev)) ev.Playing = true; }
            static void Internal_AudioPauseEvent(int id) { if (Engine.AudioEvents.TryGetValue(id, out AudioEvent ev)) ev.Playing = false; }
            static void Internal_AudioSetEventParam(int id, IntPtr paramName, float val)
            {
                if (Engine.AudioEvents.TryGetValue(id, out AudioEvent ev))
                    ev.Params[Str(paramName)] = val;
            }
            static void Internal_AudioSetVolume(float vol) { Engine.Volume = vol; }
            static void Internal_AudioPlayBGM(IntPtr musicName) { Engine.Bgm = Str(musicName); Engine.Event("bgm " + Engine.Bgm); }
            static void Internal_AudioStopBGM() { Engine.Bgm = null; }
        }

        static class Camera
        {
            static Vector3 Internal_CameraGetPosition() { return Engine.CameraPosition; }
            static void Internal_CameraSetPosition(Vector3 other) { Engine.CameraPosition = other; }
            static Vector2 Internal_CameraGetRotation() { return Engine.CameraRotation; }
            static void Internal_CameraSetRotation(Vector2 other) { Engine.CameraRotation = other; }
            static float Internal_CameraGetViewportsize() { return Engine.ViewportSize; }
            static void Internal_CameraSetViewportsize(float other) { Engine.ViewportSize = other; }
            static void Internal_CameraSetPanelEnabled(bool other) { Engine.PanelEnabled = other; }
            static void Internal_CameraSetPanelSize(int write, float minX, float maxX, float minY, float maxY) { Engine.PanelSizes[write] = new Vector4(minX, maxX, minY, maxY); }
            static void Internal_CameraSetPanelWrite(int other) { Engine.PanelWrite = other; }
            static void Internal_CameraSetPerspective(bool other) { Engine.Perspective = other; }
            // the point on the ground plane under the camera
            static Vector3 Internal_CameraGetLookAt() { return new Vector3(Engine.CameraPosition.x, Engine.CameraPosition.y, 0); }
        }

        static class Debug
        {
            static void Internal_DebugConsoleLog(IntPtr msg) { Engine.Event("log " + Str(msg)); }
            // there is no renderer to draw debug lines on
            static void Internal_DebugAddLine(Vector3 start, Vector3 end, Vector4 colour, float runTime) { }
        }

        static class GameObject
        {
            static uint Internal_GameObjectGetChildByName(uint parent, IntPtr childName) { return Engine.FindChild(parent, Str(childName)); }
        }

        static class Material
        {
            static void Internal_Material_UpdateTextureDiffuse(uint e, int index, IntPtr name) { E(e).Material(index).Diffuse = Str(name); }
            static void Internal_Material_UpdateCutOff(uint e, int index, float cutoff) { E(e).Material(index).Cutoff = cutoff; }
            static void Internal_Material_UpdateUniform(uint e, int index, IntPtr name, float value) { E(e).Material(index).Uniforms[Str(name)] = value; }
            static void Internal_Material_UpdateUniformInt(uint e, int index, IntPtr name, int value) { E(e).Material(index).Uniforms[Str(name)] = value; }
            static void Internal_Material_UpdateUniformVec2(uint e, int index, IntPtr name, Vector2 value) { E(e).Material(index).Uniforms[Str(name)] = value; }
            static void Internal_Material_UpdateUniformVec3(uint e, int index, IntPtr name, Vector3 value) { E(e).Material(index).Uniforms[Str(name)] = value; }
            static void Internal_Material_UpdateUniformVec4(uint e, int index, IntPtr name, Vector4 value) { E(e).Material(index).Uniforms[Str(name)] = value; }
        }

        static class Moirai
        {
            static void Internal_Moirai_SetValue(IntPtr key, bool value) { Engine.MoiraiValues[Str(key)] = value; }
        }

        static class ParticleSystem
        {
            static void Internal_ParticleSystemSetDirection(uint e, Vector3 direction) { E(e).ParticleDirection = direction; }
        }

        static class Pathfinding
        {
            static IntPtr Internal_PathfindingGetPath(ref Vector2 start, ref Vector2 end)
            {
                return NewArray(Engine.Grid == null ? new Vector2[0] : Engine.Grid.Path(start, end));
            }
            static void Internal_PathfindingMakeGridGraph(ref Vector2 validPoint, ref Vector2 min, ref Vector2 max, float detail)
            {
                Engine.Grid = new Grid(validPoint, min, max, detail);
            }
            static bool InternalPathfindingValidOnGrid(ref Vector2 v) { return Engine.Grid != null && Engine.Grid.IsValid(v); }
        }

        static class Physics
        {
            static global::Physics.RayHit Hit(Vector3 from, Vector3 to, float radius, bool hitTrigger, uint mask)
            {
                var hit = Engine.Cast(from, to, radius, hitTrigger, mask);
                object box = new global::Physics.RayHit();
                Type t = typeof(global::Physics.RayHit);
                BindingFlags f = BindingFlags.Instance | BindingFlags.NonPublic;
                t.GetField("entity", f).SetValue(box, hit.entity);
                t.GetField("hitPoint", f).SetValue(box, hit.point);
                t.GetField("interTime", f).SetValue(box, hit.t);
                return (global::Physics.RayHit)box;
            }
            static global::Physics.RayHit Internal_PhysicsRayCast(Vector3 from, Vector3 to, bool hitTrigger, int layer) { return Hit(from, to, 0, hitTrigger, 1u << layer); }
            static global::Physics.RayHit Internal_PhysicsRayCastMask(Vector3 from, Vector3 to, bool hitTrigger, uint mask) { return Hit(from, to, 0, hitTrigger, mask); }
            static global::Physics.RayHit Internal_PhysicsSphereCast(Vector3 from, Vector3 to, float radius, bool hitTrigger, int layer) { return Hit(from, to, radius, hitTrigger, 1u << layer); }
            static global::Physics.RayHit Internal_PhysicsSphereCastMask(Vector3 from, Vector3 to, float radius, bool hitTrigger, uint mask) { return Hit(from, to, radius, hitTrigger, mask); }
        }

        static class Render
        {
            static void Internal_Render_PaintArea(Vector3 location, Vector3 color, float distance) { Engine.Event("paint area at " + location + " colour " + color + " within " + distance); }
            static void Internal_Render_SetHighlightIntensity(uint e, float other) { E(e).HighlightIntensity = other; }
            static void Internal_Render_SetHighlightColor(uint e, Vector4 other) { E(e).HighlightColor = other; }
            static void Internal_Render_PaintEntity(uint e, Vector3 other) { E(e).PaintColor = other; }
        }

        static class Template
        {
            static void Internal_Destroy(uint e) { Engine.Destroy(e); }
            static void Internal_AnimatorSetValue(uint e, IntPtr condition, bool value) { E(e).AnimatorValues[Str(condition)] = value; }
            static void Internal_AnimatorRestartAnimation(uint e) { Engine.Event("animation restart " + e); }
            static void Internal_PhysicsSetRigidBodyVelocity(uint e, ref Vector2 speed) { E(e).Velocity = speed; }
            static Vector3 Internal_PhysicsGetRigidBodyVelocity(uint e) { return new Vector3(E(e).Velocity.x, E(e).Velocity.y, 0); }
            static uint Internal_EntitySpawnPrefab(IntPtr prefabName) { return Engine.SpawnPrefab(Str(prefabName)); }
            static uint Internal_EntitySpawnPrefabSetParent(IntPtr prefabName, uint parent) { return Engine.SpawnPrefab(Str(prefabName), parent); }
            static uint Internal_EntitySpawnPrefab_Asset(PrefabAsset prefab) { return Internal_EntitySpawnPrefabSetParent_Asset(prefab, Engine.None); }
            static uint Internal_EntitySpawnPrefabSetParent_Asset(PrefabAsset prefab, uint parent)
            {
                Engine.PrefabAssets.TryGetValue(prefab.uuid, out string name);
                return Engine.SpawnPrefab(name ?? "asset " + prefab.uuid, parent);
            }
            static void Internal_PhysicsSetIsTrigger(uint e, bool isTrigger) { E(e).IsTrigger = isTrigger; }
            // an impulse on a body of unit mass
            static bool Internal_PhysicsAddForce(uint e, ref Vector2 force)
            {
                Entity en = Engine.Get(e);
                if (en == null)
                    return false;
                en.Velocity = en.Velocity + force;
                return true;
            }
        }

        static class Time
        {
            static float Internal_TimeGetDeltaTime() { return Engine.DeltaTime * Engine.TimeScale; }
            static float Internal_TimeGetUnscaledDeltaTime() { return Engine.DeltaTime; }
            static void Internal_TimeSetTimeScale(float scale) { Engine.TimeScale = scale; }
        }

        static class Transform
        {
            static Vector3 Internal_TransformGetLocalPosition(uint e) { return E(e).Position; }
            static Vector3 Internal_TransformGetLocalScale(uint e) { return E(e).Scale; }
            static Vector3 Internal_TransformGetLocalRotation(uint e) { return E(e).Rotation; }
            static Vector3 Internal_TransformGetGlobalPosition(uint e) { return Engine.GlobalPosition(E(e)); }
            static Vector3 Internal_TransformGetGlobalScale(uint e) { return Engine.GlobalScale(E(e)); }
            static Vector3 Internal_TransformGetGlobalRotation(uint e) { return Engine.GlobalRotation(E(e)); }
            static bool Internal_TransformGetActive(uint e) { return E(e).Active; }
            static IntPtr Internal_TransformGetAllChildrenStr(uint e) { return NewString(string.Join(",", E(e).Children.Select(c => E(c).Name))); }
            static void Internal_TransformSetLocalPosition(uint e, Vector3 other) { E(e).Position = other; }
            static void Internal_TransformSetLocalScale(uint e, Vector3 other) { E(e).Scale = other; }
            static void Internal_TransformSetLocalRotation(uint e, Vector3 other) { E(e).Rotation = other; }
            static void Internal_TransformSetGlobalPosition(uint e, Vector3 other) { Engine.SetGlobalPosition(E(e), other); }
            static void Internal_TransformSetGlobalScale(uint e, Vector3 other) { Engine.SetGlobalScale(E(e), other); }
            static void Internal_TransformSetGlobalRotation(uint e, Vector3 other) { Engine.SetGlobalRotation(E(e), other); }
            static void Internal_TransformSetActive(uint e, bool other) { E(e).Active = other; }
            static void Internal_TransformSetParent(uint e, uint parent, bool retain) { if (Engine.Get(e) != null) Engine.SetParent(E(e), parent, retain); }
            static uint Internal_TransformGetParent(uint e) { return E(e).Parent; }
            static bool Internal_TransformCheckName(uint e, IntPtr name) { return Engine.Get(e) != null && E(e).Name == Str(name); }
            static IntPtr Internal_TransformGetName(uint e) { return NewString(E(e).Name); }
        }

        static class Input
        {
            static bool Internal_InputGetKeyDown(int key) { return Engine.KeyDown(key); }
            static bool Internal_InputGetKeyDownTriggered(int key) { return Engine.KeyPressed(key); }
            static bool Internal_InputGetKeyUpTriggered(int key) { return Engine.KeyReleased(key); }
            static Vector2 Internal_InputGetMousePosNDC() { return Engine.MouseNDC; }
            static Vector2 Internal_InputGetScreenCenter() { return Engine.ScreenCenter; }
        }

        static class Dialogue
        {
            static string Pick(System.Collections.Generic.IList<string> lines)
            {
                return lines.Count == 0 ? "" : lines[Engine.Random.Next(lines.Count)];
            }
            static IntPtr Internal_Dialogue_GetRandomDialogue() { return NewString(Pick(Engine.DialogueLines.Values.SelectMany(l => l).ToList())); }
            static IntPtr Internal_Dialogue_GetRandomDialogueFromSameLabel(IntPtr label)
            {
                Engine.DialogueLines.TryGetValue(Str(label) ?? "", out var lines);
                return NewString(Pick(lines ?? new System.Collections.Generic.List<string>()));
            }
        }

        static class Light
        {
            // setting makes the entity a light; reading one that is not reads the defaults
            static LightState L(uint e) { Entity en = E(e); return en.Light ?? (en.Light = new LightState()); }
            static LightState Get(uint e) { return E(e).Light ?? new LightState(); }
            static void Internal_LightSetIntensity(uint e, float intensity) { L(e).Intensity = intensity; }
            static float Internal_LightGetIntensity(uint e) { return Get(e).Intensity; }
            static float Internal_LightGetDistance(uint e) { return Get(e).Distance; }
            static float Internal_LightSetDistance(uint e, float num) { return L(e).Distance = num; }
            static Vector4 Internal_LightGetColor(uint e) { return Get(e).Color; }
            static void Internal_LightSetColor(uint e, Vector4 col) { L(e).Color = col; }
            static IntPtr Internal_LightSInternal_LightGetAllLights()
            {
                return NewArray(Engine.Entities.Values.Where(en => en.Light != null).Select(en => (int)en.Id).ToArray());
            }
            static void Internal_LightSetAmbient(Vector4 col) { Engine.AmbientColor = col; }
            static void Internal_LightSetDirectionalColor(Vector4 col) { Engine.DirectionalColor = col; }
            static void Internal_LightSetFogColor(Vector4 col) { Engine.FogColor = col; }
        }

        static class Map
        {
            static IntPtr Internal_MapAllStrings() { return NewStringArray(Engine.Maps.ToArray()); }
            static IntPtr Internal_MapAllSceneStrings() { return NewStringArray(Engine.SceneNames.ToArray()); }
            static void Internal_MapLoad(IntPtr mapname) { Engine.RequestMap(Str(mapname)); }
            static void Internal_MapLoadMainMenu() { Engine.RequestMap(Engine.MainMenuMap); }
            static void Internal_MapQuit() { Engine.QuitRequested = true; Engine.Event("quit"); }
            static IntPtr Internal_Internal_GetCurrentMapName() { return NewString(Engine.CurrentMap); }
        }

        static class PostProcess
        {
            static void Internal_PostProcess_SetLensGlare(float num) { Engine.LensGlare = num; }
        }

        static class UI
        {
            static Widget W(uint e, int index) { return E(e).Widget(index); }
            static Vector3 Internal_UI_WorldPosFromMousePos()
            {
                return new Vector3(Engine.CameraPosition.x + Engine.MouseNDC.x * Engine.ViewportSize, Engine.CameraPosition.y + Engine.MouseNDC.y * Engine.ViewportSize, 0);
            }
            static Vector3 Internal_UI_ScreenPosFromEntity(uint e)
            {
                Vector3 p = Engine.GlobalPosition(E(e));
                return new Vector3((p.x - Engine.CameraPosition.x) / Engine.ViewportSize, (p.y - Engine.CameraPosition.y) / Engine.ViewportSize, 0);
            }
            static void Internal_UI_SetPosition(uint e, int index, Vector2 position) { W(e, index).Position = position; }
            static void Internal_UI_SetScale(uint e, int index, Vector2 scale) { W(e, index).Scale = scale; }
            static void Internal_UI_SetAlpha(uint e, int index, float alpha) { W(e, index).Alpha = alpha; }
            static void Internal_UIWidget_SetMin(uint e, int index, Vector2 value) { W(e, index).Min = value; }
            static void Internal_UIWidget_SetMax(uint e, int index, Vector2 value) { W(e, index).Max = value; }
            static void Internal_UIWidget_SetColor(uint e, int index, Vector4 col) { W(e, index).Color = col; }
            static void Internal_UIWidget_SetPosition(uint e, int index, Vector2 position) { W(e, index).Position = position; }
            static void Internal_UIWidget_SetScale(uint e, int index, Vector2 scale) { W(e, index).Scale = scale; }
            static Vector3 Internal_UIWidget_GetPosition(uint e, int index) { return new Vector3(W(e, index).Position); }
            static Vector3 Internal_UIWidget_GetScale(uint e, int index) { return new Vector3(W(e, index).Scale); }
            static void Internal_UIWidget_SetCutoff(uint e, int index, float value) { W(e, index).Cutoff = value; }
            static void Internal_UIWidget_UpdateUniform(uint e, int index, IntPtr name, float value) { W(e, index).Uniforms[Str(name)] = value; }
            static bool Internal_UIisMouseOver(uint e) { return Engine.Hovered == e && Engine.Get(e) != null; }
            static bool Internal_UIWidget_UpdateText(uint e, int index, IntPtr name)
            {
                if (Engine.Get(e) == null)
                    return false;
                W(e, index).Text = Str(name) ?? "";
                return true;
            }
            static bool Internal_UIWidget_UpdateCutoff(uint e, int index, float cutoff)
            {
                if (Engine.Get(e) == null)
                    return false;
                W(e, index).Cutoff = cutoff;
                return true;
            }
            static void Internal_UI_UpdateDiffuse(uint e, int index, IntPtr val) { W(e, index).Diffuse = Str(val); }
            static void Internal_UI_UpdateCutoff(uint e, int index, float cutoff) { W(e, index).Cutoff = cutoff; }
        }
    }
}
