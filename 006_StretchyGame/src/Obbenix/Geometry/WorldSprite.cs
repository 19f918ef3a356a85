/*
 * Draws textures and text through SpriteBatch from world-space coordinates by converting each
 * position through the Camera. Sprite overloads turn a world position into client space with
 * WorldToClient. Where a world size is given, they derive a per-axis scale from the absolute
 * client-space size divided by the texture or source-rectangle size. Rotations are multiplied by
 * the negated integer value of camera.WorldCoordinateSystem so their sign follows the camera's
 * convention, except in DrawWorldSnapped. DrawWorldClipped crops the texture in proportion to a
 * clipped box, DrawWorldLine stretches a texture along a segment, and the two DrawString helpers
 * scale text by camera.Scale.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Obbenix.Geometry;
using Obbenix;

namespace Obbenix.Geometry
{
    // Covenience extensions for drawing sprites in world space.
    public static class WorldSprite
    {
        /// <summary>
        /// Here the scale goes to SpriteBatch unchanged, so it is a multiple of the texture's pixel
        /// size and does not follow camera zoom; the origin is taken from the texture's own
        /// dimensions.
        /// </summary>
        public static void DrawWorld(
            this SpriteBatch sb,
            Texture2D     texture,
            Camera        camera,
            Vector2       position,
            Color         color,
            float         rotation,
            Alignment     origin,
            SpriteEffects spriteEffects,
            float         scale)
        {
            sb.Draw(
                texture,
                camera.WorldToClient(position),
                null,
                color,
                rotation * -(int)camera.WorldCoordinateSystem,
                origin.ForSprite(texture),
                scale,
                spriteEffects,
                0.0f);
        }
        
        public static void DrawWorld(
            this SpriteBatch sb,
            Texture2D texture,
            Camera    camera,
            Vector2   position,
            Alignment origin,
            float     rotation,
            Vector2   size,
            Color     color)
        {
            var clientDrawPosition = camera.WorldToClient(position);
            var textureSizeFloat = new Vector2(texture.Width, texture.Height); 
            var drawOrigin = origin.ForSprite(textureSizeFloat);
            // Abs keeps both scale components positive even when the world-to-client delta flips
            // an axis, so mirroring comes only from the SpriteEffects argument. For example, a
            // 32x16 texture with a client delta of (64, -32) gets a scale of (2, 2).
            var drawScale = camera.WorldToClientDelta(size).Abs() / textureSizeFloat;
            rotation *= -(int)camera.WorldCoordinateSystem;

            sb.Draw(
                texture,
                clientDrawPosition,
                null,
                color,
                rotation,
                drawOrigin,
                drawScale,
                SpriteEffects.None,
                0);
        }

        /// <summary>
        /// Same as the previous overload except that the caller's SpriteEffects are passed through
        /// instead of none.
        /// </summary>
        public static void DrawWorld(
            this SpriteBatch sb,
            Texture2D texture,
            Camera    camera,
            Vector2   position,
            Alignment origin,
            SpriteEffects effects,
            float     rotation,
            Vector2   size,
            Color     color)
        {
            var clientDrawPosition = camera.WorldToClient(position);
            var textureSizeFloat = new Vector2(texture.Width, texture.Height); 
            var drawOrigin = origin.ForSprite(textureSizeFloat);
            var drawScale = camera.WorldToClientDelta(size).Abs() / textureSizeFloat;
            rotation *= -(int)camera.WorldCoordinateSystem;

            sb.Draw(
                texture,
                clientDrawPosition,
                null,
                color,
                rotation,
                drawOrigin,
                drawScale,
                effects,
                0);
        }


        public static void DrawWorld(
            this SpriteBatch sb,
            Texture2D texture,
            Rectangle sourceRectangle,
            Camera    camera,
            Vector2   position,
            Alignment origin,
            float     rotation,
            Vector2   size,
            Color     color)
        {
            var clientDrawPosition = camera.WorldToClient(position);
            // Scale and origin are measured against the source rectangle, so size and alignment
            // describe the cropped region rather than the whole texture.
            var textureSizeFloat = new Vector2(sourceRectangle.Width, sourceRectangle.Height); 
            var drawOrigin = origin.ForSprite(textureSizeFloat);
            var drawScale = camera.WorldToClientDelta(size).Abs() / textureSizeFloat;
            rotation *= -(int)camera.WorldCoordinateSystem;

            sb.Draw(
                texture,
                clientDrawPosition,
                (Rectangle?)sourceRectangle,
                color,
                rotation,
                drawOrigin,
                drawScale,
                SpriteEffects.None,
                0);
        }

        public static void DrawWorldSnapped(
            this SpriteBatch sb,
            Texture2D texture,
            Camera    camera,
            Vector2   position,
            Alignment origin,
            float     rotation,
            Vector2   size,
            Color     color)
        {
            // Flooring puts the sprite on a whole client pixel; unlike the other overloads,
            // rotation is handed to SpriteBatch without the coordinate-system sign change.
            var clientDrawPosition = VectorHelper.Floor(camera.WorldToClient(position));
            var textureSizeFloat = new Vector2(texture.Width, texture.Height); 
            var drawOrigin = origin.ForSprite(textureSizeFloat);
            var drawScale = camera.WorldToClientDelta(size).Abs() / textureSizeFloat;

            sb.Draw(
                texture,
                clientDrawPosition,
                null,
                color,
                rotation,
                drawOrigin,
                drawScale,
                SpriteEffects.None,
                0);
        }

        public static void DrawWorldClipped(
            this SpriteBatch sb,
            Texture2D texture,
            Camera camera,
            AABB unclipped,
            AABB clipped,
            Color color)
        {
            // transform to client space
            unclipped = AABB.Create(camera.WorldToClient(unclipped.min), camera.WorldToClient(unclipped.max));
            clipped = AABB.Create(camera.WorldToClient(clipped.min), camera.WorldToClient(clipped.max));

            // Crop fractions give where the clipped box sits inside the unclipped one, from 0 to 1
            // per axis. Example: unclipped x from 100 to 200, clipped x from 150 to 200 and a
            // 64-pixel-wide texture give cropStart.X 0.5 and cropEnd.X 1.0, so the source
            // rectangle starts at 32 and is 32 pixels wide.
            var cropStart = (clipped.min - unclipped.min) / unclipped.Size;
            var cropEnd = (clipped.max - unclipped.min) / unclipped.Size;

            var cropSize = cropEnd - cropStart;
            var sourceRectangle = new Rectangle()
            {
                X = (int)(cropStart.X * texture.Width),
                Y = (int)(cropStart.Y * texture.Height),
                Width = (int)(cropSize.X * texture.Width),
                Height = (int)(cropSize.Y * texture.Height),
            };

            // The cropped source is stretched over the clipped client rectangle, with no rotation
            // or origin.
            sb.Draw(texture, clipped.GetRectangle(), sourceRectangle, color);
        }

        public static void DrawWorldLine(
            this SpriteBatch sb,
            Texture2D texture,
            Camera camera,
            Vector2 start, Vector2 end,
            float width, Color color)
        {
            start = camera.WorldToClient(start);
            end = camera.WorldToClient(end);
            width = camera.Scale * width;

            var length = Vector2.Distance(start, end);
            var scale = width / texture.Height;
            // textureScale is how many texture widths fit along the line once the texture is
            // scaled so its height matches the line width. Example: a 16x8 texture, a client width
            // of 4 and a length of 100 give scale 0.5 and textureScale 12.5, so the source
            // rectangle is 200 pixels wide, which at scale 0.5 covers exactly 100 client pixels.
            var textureScale = length / texture.Width / (width / texture.Height);

            var sourceRectangle = new Rectangle(0, 0, (int)(texture.Width * textureScale), texture.Height);

            var angle = (end - start).Angle();
            // The origin at the left edge's vertical middle makes the strip begin at the start
            // point and stay centred across the line as it rotates by angle.
            sb.Draw(
                texture,
                start,
                sourceRectangle: sourceRectangle,
                color: color,
                rotation: angle,
                origin: new Vector2(0, texture.Height / 2f),
                scale: scale,
                effects: SpriteEffects.None,
                layerDepth: 0);
        }

        /// <summary>
        /// Not an extension method: the camera comes first. The origin is in unscaled font pixels,
        /// and text size follows camera zoom because scale is multiplied by camera.Scale.
        /// </summary>
        public static void DrawString(
            Camera camera,
            SpriteBatch sb,
            SpriteFont font,
            string text,
            Vector2 origin,
            Color color,
            Vector2 position,
            float rotation,
            float scale)
        {
            sb.DrawString(font, text, camera.WorldToClient(position), color, rotation, origin, scale * camera.Scale, SpriteEffects.None, 0.0f);
        }

        public static void DrawString(
            Camera camera,
            SpriteBatch sb,
            SpriteFont font,
            string text,
            Alignment alignment,
            Color color,
            Vector2 position,
            float rotation,
            float scale)
        {
            // The alignment is turned into an origin from the measured size of the whole string
            // before delegating to the explicit-origin overload.
            DrawString(
                camera,
                sb,
                font,
                text,
                alignment.ForSprite(font.MeasureString(text)),
                color,
                position,
                rotation,
                scale);
        }
    }
}
