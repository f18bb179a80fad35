/*
 * Builds the level editor's placement tools. For each of twelve entity types it loads an icon
 * texture from Resources, turns it into a sprite and registers it with a handler. When pressed,
 * that handler puts the editor into placing that entity and shows localized helper text. All the
 * work happens in the constructor and the object keeps no state afterwards, while the helper text
 * comes from the static GetEditorHelperString, which maps entity types to translation keys.
 */
using Garvetra.Unity.Localization;
using System;
using UnityEngine;

namespace InGameLevelEditor
{
    public class EditorToolsLoader
    {
        #region Ctor

        /// <summary>
        /// Tools are registered one after another in a fixed order, from block to minigame starter,
        /// and each block repeats the same steps: load the texture, wrap it in a sprite, attach a
        /// handler.
        /// </summary>
        public EditorToolsLoader(IEditorToolsLoaderHandler toolsLoaderHandler, IEditorUIHandler editorUIHandler, Action OnDisplayConnections)
        {
            // Icons are loaded by a path relative to a Resources folder, so each texture has to
            // sit under LevelEditorUI inside one.
            var tex1 = Resources.Load<Texture2D>(@"LevelEditorUI/Block_Icon");
            // The sprite covers the whole texture, from (0,0) to its width and height, with its
            // pivot at Vector2.zero, the bottom-left corner.
            toolsLoaderHandler.AddTool(Sprite.Create(tex1,
                    new Rect(0f, 0f, tex1.width, tex1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    // The lambda captures the loaded texture, so the texture passed to ToolPressed
                    // is the same one shown as the icon; every tool here uses the PLACE state.
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.BLOCK, tex1);
                    // The hint is set after the tool press on every press, so choosing another
                    // tool replaces the previous hint.
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.BLOCK));
                }));

            var fire1 = Resources.Load<Texture2D>(@"LevelEditorUI/Fire_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(fire1, new Rect(0f, 0f, fire1.width, fire1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.FIRE, fire1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.FIRE));
                }));



            var jellyFish1 = Resources.Load<Texture2D>(@"LevelEditorUI/Jellyfish_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(jellyFish1, new Rect(0f, 0f, jellyFish1.width, jellyFish1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.JELLYFISH, jellyFish1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.JELLYFISH));
                }));

            var diamond1 = Resources.Load<Texture2D>(@"LevelEditorUI/Diamond_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(diamond1, new Rect(0f, 0f, diamond1.width, diamond1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.DIAMOND, diamond1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.DIAMOND));
                }));
            
            var barrel1 = Resources.Load<Texture2D>(@"LevelEditorUI/Barrel_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(barrel1, new Rect(0f, 0f, barrel1.width, barrel1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.BARREL, barrel1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.BARREL));
                }));

            var character1 = Resources.Load<Texture2D>(@"LevelEditorUI/Character_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(character1, new Rect(0f, 0f, character1.width, character1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.CHARACTER, character1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.CHARACTER));
                }));

            var muffin1 = Resources.Load<Texture2D>(@"LevelEditorUI/Muffin_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(muffin1, new Rect(0f, 0f, muffin1.width, muffin1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    // The muffin icon places the TARGET entity type, and its hint comes from the
                    // TARGET case.
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.TARGET, muffin1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.TARGET));
                }));

            var star1 = Resources.Load<Texture2D>(@"LevelEditorUI/Star_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(star1, new Rect(0f, 0f, star1.width, star1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.STAR, star1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.STAR));
                }));

            var teleport1 = Resources.Load<Texture2D>(@"LevelEditorUI/Teleport_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(teleport1, new Rect(0f, 0f, teleport1.width, teleport1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    // This tool places TELEPORTER; TELEPORTER_INSTANT has no tool of its own here
                    // but shares the same hint key.
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.TELEPORTER, teleport1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.TELEPORTER));
                }));

            var pipe1 = Resources.Load<Texture2D>(@"LevelEditorUI/Pipe_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(pipe1, new Rect(0f, 0f, pipe1.width, pipe1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.PIPE, pipe1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.PIPE));
                }));

            var tunnel1 = Resources.Load<Texture2D>(@"LevelEditorUI/Tunnel_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(tunnel1, new Rect(0f, 0f, tunnel1.width, tunnel1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.TUNNEL, tunnel1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.TUNNEL));
                }));

            var minigameTick1 = Resources.Load<Texture2D>(@"LevelEditorUI/Minigame_Icon");
            toolsLoaderHandler.AddTool(Sprite.Create(minigameTick1, new Rect(0f, 0f, minigameTick1.width, minigameTick1.height), Vector2.zero),
                new EditorUI.ToolHandler(() =>
                {
                    // The last tool registered; it places MINIGAME_STARTER.
                    editorUIHandler.ToolPressed(EditorController.EditorState.PLACE, LevelData.EntityType.MINIGAME_STARTER, minigameTick1);
                    toolsLoaderHandler.SetEditorHelperText(GetEditorHelperString(LevelData.EntityType.MINIGAME_STARTER));
                }));
        }
        #endregion

        /// <summary>
        /// Static, so callers can fetch a hint without building the loader; each listed type maps
        /// to its own translation key, which is passed to Translator.T.
        /// </summary>
        public static string GetEditorHelperString(LevelData.EntityType entityType)
        {
            switch(entityType)
            {
                case LevelData.EntityType.BARREL: return Translator.T("EDITOR_HELPERTEXT_PLACEBARREL");
                case LevelData.EntityType.BLOCK: return Translator.T("EDITOR_HELPERTEXT_PLACEBLOCK");
                case LevelData.EntityType.CHARACTER: return Translator.T("EDITOR_HELPERTEXT_PLACECHARACTER");
                case LevelData.EntityType.DIAMOND: return Translator.T("EDITOR_HELPERTEXT_PLACEDIAMOND");
                // DIAMOND_CRAPPER, like STICKY below, gets no hint: it returns an empty string
                // instead of a translated one.
                case LevelData.EntityType.DIAMOND_CRAPPER: return string.Empty;
                case LevelData.EntityType.FIRE: return Translator.T("EDITOR_HELPERTEXT_PLACEFIRE");
                case LevelData.EntityType.JELLYFISH: return Translator.T("EDITOR_HELPERTEXT_PLACEJELLYFISH");
                case LevelData.EntityType.MINIGAME_STARTER: return Translator.T("EDITOR_HELPERTEXT_PLACEMINIGAME_STARTER");
                case LevelData.EntityType.PIPE: return Translator.T("EDITOR_HELPERTEXT_PLACEPIPE");
                case LevelData.EntityType.STAR: return Translator.T("EDITOR_HELPERTEXT_PLACESTAR");
                case LevelData.EntityType.STICKY: return string.Empty;
                case LevelData.EntityType.TARGET: return Translator.T("EDITOR_HELPERTEXT_PLACTARGET");
                case LevelData.EntityType.TELEPORTER: return Translator.T("EDITOR_HELPERTEXT_PLACETELEPORTER");
                // Both teleporter kinds use one key, so they show the same hint.
                case LevelData.EntityType.TELEPORTER_INSTANT: return Translator.T("EDITOR_HELPERTEXT_PLACETELEPORTER");
                case LevelData.EntityType.TUNNEL: return Translator.T("EDITOR_HELPERTEXT_PLACETUNNEL");
                // Any other enum value falls back to the default placement hint.
                default:
                    return Translator.T("EDITOR_HELPERTEXT_PLACEDEFAULT");
            }
        }
    }
}
