/*
 * Loads the game's data tables from a downloaded asset bundle, or from a local bundle if the
 * download fails. Each table is kept as a dictionary from row id to parsed row, grouped by row
 * type. Build must finish before lookups, because the pools exist only after LoadFormBundle has
 * run for Res, Dic and Clash; it then marks the pool built and advances LaunchScene. GetDataByKey
 * and GetDataPool read those pools and return null for an unknown type or key.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using LantaVio.Core;
using LantaVio.Table;

namespace LantaVio.Table
{
    public class TablePool : Singleton<TablePool>
    {
        #region 变量
        /// <summary>
        /// 数据池
        /// </summary>
        private Dictionary<Type, Dictionary<int, TableBase>> DataPoolDic = new Dictionary<Type, Dictionary<int, TableBase>>();     
        /// <summary>
        /// Set only after all three tables are loaded; while it is false, each run of Build
        /// downloads again.
        /// </summary>
        public bool HasBuilt = false;
        /// <summary>
        /// LoadFormBundle starts reading at this index, so the first four entries of each JSON
        /// array are never parsed; a 10-entry array gives six rows, indices 4 to 9.
        /// </summary>
        private const int jsonStartIndex = 4;
        /// <summary>
        /// Both paths are built once, when the instance is constructed, from BundleManager's base
        /// paths.
        /// </summary>
        public string bundlePath = BundleManager.HttpPath + "Res/table";
        public string bundlePathlocal = BundleManager.RawPath + "Table/table";

        private const float TIMEOUT = 3.0f;
        private float times = 0;

        # endregion

        #region 加载
        /// <summary>
        /// 加载游戏数据
        /// </summary>
        /// <returns>The build.</returns>
        public IEnumerator Build()
        {
            if (!HasBuilt)
            {
                WWW www = new WWW(bundlePath);
                yield return www;

                // Any download error, or a download that gives no bundle, switches to the local copy;
                // only that branch logs the error.
                if (string.IsNullOrEmpty(www.error) && null != www.assetBundle)
                {
                    AssetBundle assets = www.assetBundle;
                    
                    if (null != assets)
                    {
                        //加载Res数据
                        LoadFormBundle<Res>(assets, "Res.json.txt");
                        yield return new WaitForSeconds(0.1f);
                        LoadFormBundle<Dic>(assets, "Dic.json.txt");
                        yield return new WaitForSeconds(0.1f);
                        LoadFormBundle<Clash>(assets, "Clash.json.txt");
                        yield return new WaitForSeconds(0.1f);
                        // Unload(false) frees the bundle but keeps the objects already loaded from
                        // it; the pools hold parsed rows, not the text assets.
                        assets.Unload(false);
                        yield return new WaitForSeconds(0.1f);

                        // HasBuilt is set before NextSection, so any Build call made after that
                        // returns without loading.
                        HasBuilt = true;
                        LaunchScene.NextSection();

                         }
                }
                else
                {
                    UnityEngine.Debug.Log("www.error::" + www.error);
                    www = new WWW(bundlePathlocal);
                    yield return www;
                    AssetBundle assets = www.assetBundle;

                    // If the local bundle also gives nothing, no table is loaded, HasBuilt stays
                    // false and LaunchScene does not advance.
                    if (null != assets)
                    {
                        //加载Res数据
                        LoadFormBundle<Res>(assets, "Res.json.txt");
                        yield return new WaitForSeconds(0.1f);
                        LoadFormBundle<Dic>(assets, "Dic.json.txt");
                        yield return new WaitForSeconds(0.1f);
                        LoadFormBundle<Clash>(assets, "Clash.json.txt");
                        yield return new WaitForSeconds(0.1f);
                        assets.Unload(false);
                        yield return new WaitForSeconds(0.1f);
                        HasBuilt = true;
                        LaunchScene.NextSection();
                    }
                }
            }
        }


        public override void Release()
        {
            base.Release();
        }

        /// <summary>
        /// 从Bundle中加载数据
        /// </summary>
        /// <param name="asset"></param>
        /// <param name="JsonName"></param>
        /// <returns></returns>
        public bool LoadFormBundle<T>(AssetBundle asset, string JsonName) where T : TableBase , new()
        {
            // Returns true once the array has been parsed, even if some rows failed; it returns
            // false for an empty name, a missing asset or an exception outside the row loop.
            bool ret = false;

            if (string.IsNullOrEmpty(JsonName))
            {
                return ret;
            }

            TextAsset textAsset = (TextAsset)asset.LoadAsset(JsonName);

            if (null == textAsset)
            {
                return ret;
            }

            try
            {
                Dictionary<int, TableBase> Pool = new Dictionary<int, TableBase>();
                // The pool is registered before parsing, so rows added before a later failure stay
                // visible. Calling this twice for the same T makes Add throw; the outer catch logs
                // it, returns false and leaves the first pool as it was.
                DataPoolDic.Add(typeof(T), Pool);

                JArray jArray = (JArray)JsonConvert.DeserializeObject(textAsset.text);

                int Index;
                int Count = jArray.Count;

                for (Index = jsonStartIndex; Index < Count; Index++)
                {
                    try
                    {
                        //将配置文件中的数据转为对应类的数据
                        T TableClass = new T();
                        // A row that is not an object, or whose init throws, is logged with a line
                        // number and skipped, and the loop goes on to the next row.
                        JObject jsonObj = (JObject)jArray[Index];
                        TableClass.init(jsonObj);

                        //检验是否存在相同ID，每个表格的ID绝对不能重复
                        if (!Pool.ContainsKey(TableClass.id))
                        {
                            // On a duplicate id the first row wins and later ones are only logged;
                            // TableClass.id here is TableBase.id, since T is known only as a
                            // TableBase.
                            Pool.Add(TableClass.id, TableClass);
                        }
                        else
                        {
                            LogManager.Log("Config Data Ready Exist, TableName: " + TableClass.GetType().Name + " ID:" + TableClass.id, LogType.Normal);
                        }
                    }
                    catch (Exception )
                    {
                        LogManager.Log(typeof(T).ToString() + " ERROR!!! line " + (Index + 2), LogType.Error);
                    }
                }

                ret = true;
            }
            catch (Exception e)
            {
                LogManager.Log(e.ToString(), LogType.Error);
            }

          

            return ret;
        }




        #endregion

        #region 数据池操作
        /// <summary>
        /// 提取指定表格的数据
        /// </summary>
        /// <param name="type">表格的类型</param>
        /// <param name="key">数据池的Key</param>
        /// <returns></returns>
        public TableBase GetDataByKey(Type type, int key)
        {
            // Looks up the type's pool, then the key. A miss is logged only for positive keys, so
            // the 0 and -1 defaults that Res uses for absent references return null without
            // logging.
            if (DataPoolDic.ContainsKey(type) && GetDataPool(type).ContainsKey(key))
            {
                return GetDataPool(type)[key];
            }
            else if (key > 0)
            {
                Debug.Log("Config Data Is Null : " + type.Name + " key: " + key);
                LogManager.Log("Config Data Is Null : " + type.Name + " key: " + key, LogType.Normal);
            }

            return null;
        }
        /// <summary>
        /// 提取指定表格的数据 - 泛型
        /// </summary>
        /// <typeparam name="T">表格的类型</typeparam>
        /// <param name="key">数据池的Key</param>
        /// <returns></returns>
        public T GetDataByKey<T>(int key) where T : TableBase
        {
            TableBase data = GetDataByKey(typeof(T), key);

            if (null != data)
            {
                // The lookup uses the pool for typeof(T), which LoadFormBundle<T> fills only with
                // T rows, so the cast keeps the row.
                return data as T;
            }

            return null;
        }

        /// <summary>
        /// 提取指定表格的数据池 - 泛型
        /// </summary>
        /// <typeparam name="T">表格的类型</typeparam>
        /// <returns></returns>
        public Dictionary<int, TableBase> GetDataPool<T>()
        {
            return GetDataPool(typeof(T));
        }

        /// <summary>
        /// 取指定表格的数据池
        /// </summary>
        /// <param name="type">Type类型</param>
        /// <returns></returns>
        public Dictionary<int, TableBase> GetDataPool(Type type)
        {
            // Returns the live dictionary, so a caller's changes alter the stored table; returns
            // null when the type was never loaded.
            if (DataPoolDic.ContainsKey(type))
            {
                return DataPoolDic[type];
            }

            return null;
        }

        /// <summary>
        /// 取指定表格的数据池大小
        /// </summary>
        /// <param name="type">Type类型</param>
        /// <returns></returns>
        public int GetPoolSize(Type type)
        {
            if (DataPoolDic.ContainsKey(type))
            {
                return DataPoolDic[type].Count;
            }

            return 0;
        }



        public IEnumerator GetElement(Type type)
        {
            return null;
        }

        #endregion

    }
}  // end
