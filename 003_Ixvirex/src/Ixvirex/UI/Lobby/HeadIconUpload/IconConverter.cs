/*
 * Turns a base64 photo into a square head-icon texture with a side of at most 288 pixels, and then
 * into JPEG bytes. Load decodes the image and picks a target size, optionally reshaped to the
 * screen's aspect ratio. Small images go straight on; other images are resized by
 * TextureScale.Bilinear. OnScaleCompleted then dispatches to the Unity thread, crops the centre
 * square into Texture and raises Event_Completed. RotateTexture must come after that: it fills
 * Data with the JPEG encoding, rotated to TopLeft orientation when needed. LoadByPath fetches an
 * image through WWW and feeds it into Load.
 */
using System;
using UnityEngine;

namespace Ixvirex.UI.Lobby.HeadIconUpload
{
    public class IconConverter
    {
        /// <summary>圖片最大尺寸</summary>
        private const int WIDTH = 288;
        private const int HEIGHT = 288;
        /// <summary>
        /// JPEG quality passed to EncodeToJPG, on its 0 to 100 scale.
        /// </summary>
        private const int QUALITY = 80;

        public IconConverter()
        {
            this.Texture = null;
            this.Data = new byte[0];
        }

        public Texture2D Texture { get; private set; }
        public byte[] Data { get; private set; }

        public void Load(string _photoBase64, bool _usedScreenAspectRatio = false)
        {
            var _bytes = Convert.FromBase64String(_photoBase64);
            // The 288 by 288 size is only initial: LoadImage replaces it with the decoded image's
            // own dimensions.
            var _sourceTexture = new Texture2D(WIDTH, HEIGHT);
            _sourceTexture.LoadImage(_bytes);
            Debug.LogFormat("photo source size:{0}, {1}", _sourceTexture.width, _sourceTexture.height);

            //是否重新決定圖片尺寸
            var cScaleWidth = _sourceTexture.width;
            var cScaleHeight = _sourceTexture.height;
            // With a 1000 by 1000 photo on a 1920 by 1080 screen, the ratio is about 1.778, so the
            // height becomes round(1000 / 1.778) = 563 and the width stays 1000. This mode always
            // goes through scaling, with no small-image shortcut.
            if (_usedScreenAspectRatio)
            {
                var _currentScreenRatio = (float)Screen.width / (float)Screen.height;  //螢幕目前的長寬比

                if (_currentScreenRatio > 1f)
                {
                    //横長縮放高度
                    cScaleHeight = Mathf.RoundToInt(cScaleWidth / _currentScreenRatio);
                }
                else if (_currentScreenRatio < 1f)
                {
                    //直長縮放寬度
                    cScaleWidth = Mathf.RoundToInt(cScaleHeight * _currentScreenRatio);
                }
            }
            else if (cScaleWidth <= WIDTH && cScaleHeight <= HEIGHT)
            {
                // Images that already fit skip resizing but are still cropped to a square in
                // OnScaleCompleted.
                OnScaleCompleted(_sourceTexture);
                return;
            }

            //裁切出長寬比一致的圖片
            var cSize = GetScaledSize(cScaleWidth, cScaleHeight);
            // The completion callback sits on a static member, so only one scale can be pending at
            // a time; OnScaleCompleted clears it again.
            TextureScale.OnCompleted = OnScaleCompleted;
            TextureScale.Bilinear(_sourceTexture, cSize.Width, cSize.Height);
        }
        private struct Size
        {
            public int Width;
            public int Height;
        }
        /// <summary>
        /// Keeps the aspect ratio and clamps the shorter side to 288. For 1000 by 500 the ratio is
        /// 2, giving 576 by 288. For 200 by 400 the ratio is 0.5, giving 200 by 400 unchanged,
        /// because a shorter side already under 288 is kept.
        /// </summary>
        private Size GetScaledSize(int _width, int _height)
        {
            var cMakeWidth = _width < WIDTH ? _width : WIDTH;
            var cMakeHeight = _height < HEIGHT ? _height : HEIGHT;

            if (_width == _height) //正方形無需計算
                return new Size { Width = cMakeWidth, Height = cMakeHeight };

            var _ratio = (float)_width / (float)_height;
            if (_ratio > 1f)
            {
                //横長
                return new Size
                {
                    Width = Mathf.RoundToInt(cMakeHeight * _ratio),
                    Height = cMakeHeight
                };
            }
            else
            {
                //直長
                return new Size
                {
                    Width = cMakeWidth,
                    Height = Mathf.RoundToInt(cMakeWidth / _ratio)
                };
            }
        }

        /// <summary>
        /// Cuts the centre square with a side of min(width, height, 288). It walks the source
        /// pixels row by row with a column and row counter and copies those inside the window,
        /// stopping after the last one. For 576 by 288, columns run from 144 to 431 and rows from 0
        /// to 287. Flooring the start and ceiling the end trim keeps the window exactly that wide:
        /// at width 289 it covers columns 0 to 287.
        /// </summary>
        private Texture2D TextureCrop(Texture2D _sourceTexture)
        {
            //比例一致
            if (_sourceTexture.width == _sourceTexture.height)
                return _sourceTexture;

            //最大可用長度
            var cToWidth = Mathf.Min(Mathf.Min(_sourceTexture.width, _sourceTexture.height), WIDTH);
            var cToHeight = Mathf.Min(Mathf.Min(_sourceTexture.width, _sourceTexture.height), HEIGHT);
            var cToMaxLength = cToWidth * cToHeight;

            var cWStartPosition = (_sourceTexture.width - cToWidth) * 0.5f;
            var cHStartPosition = (_sourceTexture.height - cToHeight) * 0.5f;
            var cWStart = Mathf.FloorToInt(cWStartPosition);
            var cWEnd = _sourceTexture.width - Mathf.CeilToInt(cWStartPosition) - 1;
            var cHStart = Mathf.FloorToInt(cHStartPosition);
            var cHEnd = _sourceTexture.height - Mathf.CeilToInt(cHStartPosition) - 1;
            var cWIndex = 0;
            var cHIndex = 0;
            var cCCounter = 0;          //目前填寫位置

            var cToTexture = new Texture2D(cToWidth, cToHeight);
            var cFrom = _sourceTexture.GetPixels32();
            var cTo = new UnityEngine.Color32[cToMaxLength];
            for (int i = 0; i < cFrom.Length; i++)
            {
                var _isMatchWidth = cWIndex >= cWStart && cWIndex <= cWEnd;
                var _isMatchHeight = cHIndex >= cHStart && cHIndex <= cHEnd;
                if (_isMatchWidth && _isMatchHeight)
                {
                    cTo[cCCounter] = cFrom[i];
                    cCCounter += 1;

                    if (cWIndex == cWEnd && cHIndex == cHEnd)
                        break;
                }

                //寬度達到最大則跳到下個位置
                cWIndex += 1;
                if (cWIndex == _sourceTexture.width)
                {
                    cWIndex = 0;
                    cHIndex += 1;
                }
            }
            cToTexture.SetPixels32(cTo);
            cToTexture.Apply();

            return cToTexture;
        }

        /// <summary>
        /// Without a texture, raises Event_RotateFailed and leaves Data untouched. TopLeft is
        /// encoded as it is. Any other tag moves each pixel to the index given by the
        /// OrientationTool operation. The destination array has the source's length, and the
        /// texture keeps its width and height.
        /// </summary>
        public void RotateTexture(OrientationTag _tag)
        {
            if (Texture == null)
            {
                DebugHelper.LogWarning("Texture不存在(不應該觸發),無法進行旋轉");
                if (this.Event_RotateFailed != null)
                    this.Event_RotateFailed();
                return;
            }

            if (_tag == OrientationTag.TopLeft)
            {
                //圖片方位已處在正常位置
                this.Data = Texture.EncodeToJPG(QUALITY);
                if (this.Event_RotateCompleted != null)
                    this.Event_RotateCompleted();
                return;
            }

            var cFrom = Texture.GetPixels32();
            var cMaxLength = cFrom.Length;
            var cWidth = Texture.width;
            var cHeight = Texture.height;

            var cOperation = OrientationTool.GetTextureOperation(_tag, OrientationTag.TopLeft);
            var cWCounter = 0;
            var cHCounter = 0;
            var cTo = new UnityEngine.Color32[cMaxLength];
            for (int i = 0; i < cFrom.Length; i++)
            {
                var _pixel = cFrom[i];
                // The operation takes the width, the height and the pixel's column and row, and
                // returns its destination index in the flat array.
                var _toIndex = cOperation(cWidth, cHeight, cWCounter, cHCounter);
                cTo[_toIndex] = _pixel;

                //寬度達到最大則跳到下個位置
                cWCounter += 1;
                if (cWCounter == cWidth)
                {
                    cWCounter = 0;
                    cHCounter += 1;
                }
            }

            Texture.SetPixels32(cTo);
            Texture.Apply();
            this.Data = Texture.EncodeToJPG(QUALITY);
            if (this.Event_RotateCompleted != null)
                this.Event_RotateCompleted();
        }
        
        public void LoadByPath(string _path)
        {
            // Results are cleared first, so the old texture and data cannot be read while the new
            // image loads.
            this.Texture = null;
            this.Data = new byte[0];
            Undead.StartCo(TestLoad(_path));
        }

        /// <summary>
        /// LoadImageIntoTexture gives the texture the downloaded image's size. The image is then
        /// re-encoded as PNG and base64 so it goes through Load with screen-ratio reshaping turned
        /// on.
        /// </summary>
        private System.Collections.IEnumerator TestLoad(string _path)
        {
            var texture = new Texture2D(WIDTH, HEIGHT);
            WWW www = new WWW(_path);
            yield return www;
            www.LoadImageIntoTexture(texture);

            this.Load(System.Convert.ToBase64String(texture.EncodeToPNG()), true);
        }

        public Action Event_Completed;
        public Action Event_RotateCompleted;
        public Action Event_RotateFailed;
        /// <summary>
        /// Dispatching to the Unity thread matters because TextureCrop creates and fills a
        /// Texture2D, and Unity's texture calls need the main thread.
        /// </summary>
        private void OnScaleCompleted(Texture2D _texture)
        {
            TextureScale.OnCompleted = null;
            UnityThreadHelper.Dispatcher.Dispatch(() =>
             {
                 //裁切出方型圖片
                 this.Texture = TextureCrop(_texture);
                 if (this.Event_Completed != null)
                     this.Event_Completed();
             });
        }
    }
}
