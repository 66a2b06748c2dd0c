/*
 * Static helpers: screen-drag rotation axes, child cleanup, touch-history analysis, model bounds,
 * audio mute, file text I/O, scene loading and path strings, plus plugin messages that start and
 * stop the microphone. Both touch methods use the same backward scan to find where the last
 * duration seconds of ArgTouch samples begin. GetFinalTurningPoint then searches that window for
 * the latest reversal of motion.
 */
namespace qhUtil
{
    using UnityEngine;
    using System.Collections.Generic;
    using System.Collections;
    using qhInput;
    using System;
    using Object = UnityEngine.Object;
    using System.IO;
    using System.Text;
    using UnityEngine.SceneManagement;
    using UnityEngine.Networking;

    public class Misc
    {
        /// <summary>
        /// Volumes below this count as muted.
        /// </summary>
        public const float F_EPSILON = 0.01f;

        // 转换屏幕上的滑动为绕屏幕中心的视图矩阵的旋转轴
        public static Vector3 RotAxisOfScreenDeltaMove(Vector2 dv)
        {
            var screenDV = new Vector3(-dv.x, -dv.y, 0);
            // Negating the drag and turning it a quarter turn gives an axis perpendicular to the
            // drag in camera space, which MultiplyVector maps to world space without translation;
            // for example, drag (1,0) gives the axis (0,1,0).
            var rotAxis = new Vector3(screenDV.y, -screenDV.x, 0);
            var c2wMatrix = Camera.main.cameraToWorldMatrix;
            var rotAxisInWorld = c2wMatrix.MultiplyVector(rotAxis);
            return rotAxisInWorld;
        }

        public static ArrayList CopyChildren(Transform p)
        {
            ArrayList result = new ArrayList();
            for (int i = 0; i < p.childCount; i++)
            {
                Transform child = p.GetChild(i);
                result.Add(child);
            }

            return result;
        }

        public static void DestroyAllChildren(Transform p)
        {
            if (p.childCount > 0)
            {
                // Destroy takes effect only at the end of the frame, so the loop works from a
                // copied list instead of the live children.
                var allChildren = CopyChildren(p);
                //遍历放到这个数组里面的Children,使用Destroy这个函数删除指定的游戏物体
                foreach (Transform child in allChildren)
                {
                    Object.Destroy(child.gameObject);
                }
            }
        }

        // 从输入序列中找到表示持续时间的那一个index
        public static int FindDurationTouchPoint(List<ArgTouch> tl, float duration)
        {
            // Example: timestamps 0, 0.1, 0.2, 0.3 with duration 0.15. The scan stops at index 1
            // (0.3 − 0.1 ≥ 0.15) and returns 2, the oldest sample inside the window. If no sample
            // is old enough, it returns 0, and an empty list throws on the last-element read.
            var idx_end = tl.Count - 1;
            var pt = tl[idx_end];
            var i = idx_end;
            for (--i; i >= 0; --i)
            {
                var ptt = tl[i];
                if (pt.mTimeStamp - ptt.mTimeStamp >= duration)
                    break;
            }
            ++i;
            return i;
        }

        //找到开始移动的index
        public static int GetFinalTurningPoint(List<ArgTouch> tl, float duration)
        {
            var idx_end = tl.Count - 1;
            var pt = tl[idx_end];
            var i = idx_end;
            for (--i; i >= 0; --i)
            {
                var ptt = tl[i];
                if (pt.mTimeStamp - ptt.mTimeStamp >= duration)
                    break;
            }

            ++i;
            // A window holding only the last sample has no turning point to look for.
            if (i == idx_end) return i;

            var ptb = tl[i];
            var dirf = pt.mPosition - ptb.mPosition;
            // Each interior point splits the window into two legs, and projections of opposite
            // sign on the overall direction mean the motion reversed there. The newest such point
            // is returned; for example, x values 0, 5, 3 give legs +5 and −2, so the middle point
            // is returned.
            for (var j = idx_end - 1; j > i; --j)
            {
                var ptd = tl[j];
                var df0 = ptd.mPosition - ptb.mPosition;
                var df1 = pt.mPosition - ptd.mPosition;
                var p0 = Vector2.Dot(df0, dirf);
                var p1 = Vector2.Dot(df1, dirf);
                if (p0 * p1 < 0)
                    return j;
            }

            return i;
        }

        public static Bounds CalcModelBounds(Transform tfm)
        {
            Vector3 center = Vector3.zero;

            var renderers = tfm.GetComponentsInChildren<Renderer>();

            foreach (var item in renderers)
            {
                center += item.bounds.center;
            }
            // Averaging the renderer centres seeds the box inside the model; with no renderers,
            // the division yields NaN.
            center /= renderers.Length;

            var bounds = new Bounds(center, Vector3.zero);

            foreach (var item in renderers)
            {
                bounds.Encapsulate(item.bounds);
            }
            return bounds;
        }

        public static string CombineAssetPath(string pathName, string assetName)
        {
            return string.Format("{0}/{1}", pathName, assetName);
        }

        public static Color RandomColor()
        {
            // Each channel falls between 0.5 and 1, which keeps the colours light.
            var r = UnityEngine.Random.Range(0.5f, 1);
            var g = UnityEngine.Random.Range(0.5f, 1);
            var b = UnityEngine.Random.Range(0.5f, 1);
            return new Color(r, g, b, 1.0f);
        }

        public static bool IsMute()
        {
            return AudioListener.volume < F_EPSILON;
        }

        /// <summary>
        /// Returns the new state: true when this call just muted.
        /// </summary>
        public static bool ToggleAudioMute()
        {
            if (IsMute())
            {
                AudioListener.volume = 1.0f;
                return false;
            }
            else
            {
                AudioListener.volume = 0;
                return true;
            }
        }

        public static void PlayClickSound()
        {
            var audioObj = GameObject.Find("GameMain/UICommonClick");
            var audioSrc = audioObj.GetComponent<AudioSource>();
            if (audioSrc != null)
            {
                audioSrc.Play();
            }
        }

        public static void WriteStringToFile(string path, string content)
        {
            // FileMode.Create truncates an existing file, so the new content replaces it entirely.
            FileStream fs = new FileStream(path, FileMode.Create);
            //获得字节数组
            byte[] data = new UTF8Encoding().GetBytes(content);
            //开始写入
            fs.Write(data, 0, data.Length);
            //清空缓冲区、关闭流
            fs.Close();
        }
        public static string ReadStringFromFile(string path)
        {
            FileStream fs = new FileStream(path, FileMode.Open);
            //获得字节数组
            byte[] data = new byte[fs.Length];
            fs.Read(data, 0, data.Length);
            fs.Close();
            return new UTF8Encoding().GetString(data);
        }

        /// <summary>
        /// 加载场景
        /// </summary>
        /// <param name="name"></param>
        public static void LoadScene(string name)
        {
            SceneManager.LoadScene(name);
            Resources.UnloadUnusedAssets();
        }

        /// <summary>
        /// 去除文件名后缀
        /// </summary>
        /// <param name="path"></param>
        /// <returns></returns>
        public static string RemoveExtension(string path)
        {
            // For example, "ui/panel.prefab" becomes "ui/panel"; a path without an extension comes
            // back unchanged.
            var extension = System.IO.Path.GetExtension(path);
            if (extension.Length > 0)
            {
                return path.Remove(path.Length - extension.Length);
            }
            return path;
        }

        public static void OneHideOneShow(GameObject a, GameObject b, bool show = true)
        {
            // When show is true, b becomes active and a is hidden; when false, the reverse.
            a.SetActive(!show);
            b.SetActive(show);
        }

        public static void EnableInputGyro(bool b)
        {
            Input.gyro.enabled = b;
        }

        public static AudioClip EnableMicrophone()
        {
            PluginInterface.SendMessageToPlugin(unity_event.MICROPHONE_START, string.Empty, string.Empty);
            // Always returns null, since the plugin drives the microphone and no clip exists here.
            return null;
        }

        public static void DisableMicrophone()
        {
            PluginInterface.SendMessageToPlugin(unity_event.MICROPHONE_STOP, string.Empty, string.Empty);
        }

        public static string PathName2ABName(string path)
        {
            // For example, "UI/Main\Btn" becomes "ui_main_btn".
            return path.Replace("\\", "_").Replace("/", "_").ToLower();
        }
    }
}
