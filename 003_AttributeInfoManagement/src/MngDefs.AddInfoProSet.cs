/*
 * Attaches AEC property sets to drawing objects for a chosen set of groups, and in the second
 * method also fills them with values from attribute information sheets. Both methods work inside
 * the caller's open transaction and open objects for write. Problems are collected in the out log
 * list instead of thrown. Objects whose DXF class is in Define.DxfNames_SetObjInNw also pass the
 * same property set, and in the second method the same sheet row, to other objects that GetObjIds
 * finds with the same layer and object type. Both report progress through formPrg and return false
 * once UpdatePrgValue signals a cancel, otherwise true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

using Autodesk.Aec.PropertyData.DatabaseServices;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;
using Autodesk.AutoCAD.Geometry;
using AttributeInfoManagement.Data;
using OBJ_TYPE = AttributeInfoManagement.Data.AssignCondData.OBJ_TYPE;

namespace AttributeInfoManagement
{
	partial class MngDefs
	{
		///==================================================================
		/// <summary>
		/// 追加情報プロパティセット追加を確認しながら行う
		/// </summary>
		public static bool AddInfoProSet_confirmation(
			FormProgress_CreateDefs formPrg,
			Editor ed,
			Transaction tr,
			XmlData xmlData,
			DictionaryPropertySetDefinitions dictProSetDef,
			List<string> strTargetGrps,
			out List<Log> logs,
			Dictionary<string, List<(string DocFileName, ObjectId ObjId, string Handle)>> GetHandleTypes,
			Dictionary<string, Dictionary<string, List<(string AttrName, TplSheetData.DATA_TYPE Type)>>> GetPro_Attris
			)
		{
			// Assigned first so callers always receive a list, even if the first group returns
			// early.
			logs = new List<Log>();

			Log log = null;
			bool isCanceled = false;

			formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddInfoProSets);

			// Each target group is handled on its own, and a failure for one group only logs and
			// moves on to the next.
			foreach (string targetGrpName in strTargetGrps) {
				formPrg.NowGrp(targetGrpName);

				// グループに属するProSetDefの名前
				string lstProDefName = GetLstProSetDefName(xmlData, targetGrpName);

				// 図面上の、指定グループの名前を持つプロパティセット名称定義を検索
				// 存在しなければスキップ
				if (!dictProSetDef.Has(lstProDefName, tr)) {
					// The group's key-list definition must exist in the drawing before any of its
					// property sets are attached; without it the whole group is skipped.
					log = new Log() {
						FileType = Log.FILE_TYPE.Ctrl,
						ErrMsg =
							$"キーリスト定義[{lstProDefName}]が作成されていません。" +
							$"オブジェクトへの、グループ[{targetGrpName}]のプロパティセット追加は" +
							$"スキップされました。"
					};
					logs.Add(log);
					continue;
				}

				// 単独グループのプロパティセット追加進捗度初期化
				formPrg.InitPrgValue(strTargetGrps.Count);

				// Collects the attached property set ids, grouped by the (layer, object type) pair
				// of the object that received them.
				var keyValuePairs_distinct = 
					new Dictionary<(string LayerName, OBJ_TYPE ObjType), List<ObjectId>>();
				// Both lookups are keyed by group name; GetHandleTypes supplies the objects to
				// receive sets and GetPro_Attris the property definition names.
				GetHandleTypes.TryGetValue(targetGrpName, out var lstHandleAndType);
				GetPro_Attris.TryGetValue(targetGrpName, out var dict_ProAttris);

				string[] arrProNames = dict_ProAttris.Keys.ToArray();

				//科目数で進捗度初期化
				formPrg.InitPrgValue(arrProNames.Length);

				foreach (string proDefName in arrProNames) {
					try {
						// Definitions named for the group but not present in the drawing are
						// logged and skipped; the other names still run.
						if (!dictProSetDef.Has(proDefName, tr)) {
							log = new Log() {
								FileType = Log.FILE_TYPE.Ctrl,
								ErrMsg =
									$"プロパティセット定義[{proDefName}]が作成されていません。" +
									$"オブジェクトへのプロパティセット[{proDefName}]の追加は" +
									$"スキップされました。"
							};
							logs.Add(log);
							continue;
						}

						//図面上で科目が属しているProDef
						ObjectId proDefObjId = dictProSetDef.GetAt(proDefName);

						// Every listed object of the group receives the same definition, so the
						// work grows as names × objects.
						foreach ((string DocFileName, ObjectId ObjId, string Handle) objInfo in lstHandleAndType) {
							ObjectId objId = objInfo.ObjId;

							DBObject dBObject = tr.GetObject(objId, OpenMode.ForWrite);
							ObjectIdCollection proDefUseds = PropertyDataServices.GetPropertySetDefinitionsUsed(dBObject);

							// An object that already uses this definition is left alone, so
							// running this again adds no second copy of the set.
							if (proDefUseds.Contains(proDefObjId)) {
								continue;
							}

							//プロパティセットを追加
							PropertyDataServices.AddPropertySet(
								dBObject,
								proDefObjId
							);

							// ここでプロパティセットオブジェクトを取得
							ObjectId proSetObjId = PropertyDataServices.GetPropertySet(
								dBObject,
								proDefObjId
							);

							// The layer and the type derived from the object id form the grouping
							// key, e.g. an object on layer "A" of type X goes into the list for
							// ("A", X).
							Entity entity = dBObject as Entity;

							(string LayerName, OBJ_TYPE ObjType) gen = (
								entity.Layer,
								Data.AssignCondData.ConvToObjType_FromObjId(objId)
							);

							if (keyValuePairs_distinct.ContainsKey(gen)) {
								keyValuePairs_distinct[gen].Add(proSetObjId);
							} else {
								keyValuePairs_distinct.Add(
									gen,
									new List<ObjectId>() { proSetObjId }
								);
							}

							// For these DXF classes the set is also passed to other objects of the
							// same type on the same layer. Those objects are found through an
							// editor filter built by GetTypedVals.
							if (Define.DxfNames_SetObjInNw.Contains(objId.ObjectClass.DxfName)) {
								OBJ_TYPE objType = Data.AssignCondData.ConvToObjType_FromObjId(objId);
								// An unknown type ends the work for this object only, after its
								// own set was already attached.
								if (objType == OBJ_TYPE.None) {
									continue;
								}

								entity = dBObject as Entity;

								var typedValues = GetTypedVals(
									new List<OBJ_TYPE>() { objType },
									entity.Layer
								);
								if (GetObjIds(ed, typedValues, out ObjectId[] objIds)) {
									// The spread only runs when the filter finds more than one id;
									// the source object is skipped by id comparison.
									if (objIds.Count() > 1) {
										foreach (ObjectId objIdPa in objIds) {
											if (objIdPa == objId) {
												continue;
											}

											dBObject = tr.GetObject(
												objIdPa, OpenMode.ForWrite
											);
											proDefUseds =
												PropertyDataServices.
													GetPropertySetDefinitionsUsed(
														dBObject
													);

											// Same duplicate guard as for the source object,
											// applied to each found object.
											if (proDefUseds.Contains(proDefObjId)) {
												continue;
											}

											// プロパティセットを追加
											PropertyDataServices.AddPropertySet(
												dBObject,
												proDefObjId
											);

											// ここでプロパティセットオブジェクトを取得
											proSetObjId =
												PropertyDataServices.GetPropertySet(
													dBObject,
													proDefObjId
												);

											entity = dBObject as Entity;

											gen = (
												entity.Layer,
												Data.AssignCondData.ConvToObjType_FromObjId(
													objIdPa
												)
											);

											if (keyValuePairs_distinct.ContainsKey(gen)) {
												keyValuePairs_distinct[gen].Add(proSetObjId);
											} else {
												keyValuePairs_distinct.Add(
													gen,
													new List<ObjectId>() { proSetObjId }
												);
											}
										}
									}
								}
							}
						}

						// A false return from the progress form means the user cancelled; the flag
						// is checked after the finally block.
						if (!formPrg.UpdatePrgValue()) {
							isCanceled = true;
						}
					} finally {
					}

					if (isCanceled) {
						// Stops at once; sets attached so far stay in the transaction.
						return false;
					}
				}
			}

			return true;
		}


		///==================================================================
		/// <summary>
		/// 追加情報プロパティセット追加と値設定を確認しながら
		/// 属性情報ファイルの項目名再割当て行を使って行う
		/// 設定先属性引数[CtrlData]も
		/// </summary>
		public static bool AddInfoProSetAndSetVals_Reasg(
			FormProgress_CreateDefs formPrg,
			Editor ed,
			Transaction tr,
			XmlData xmlData,
			string strCurDir,
			DictionaryPropertySetDefinitions dictProSetDef,
			string strDocFileName,
			List<CtrlData_CreateDef> ctrlDatas,
			List<string> strTargetGrps,
			Dictionary<string, Dictionary<string, ObjectId>> dictGrpAndObjs,
			out List<Log> logs
			)
		{
			// Always initialised, so callers receive a list even when nothing is processed.
			logs = new List<Log>();

			Log log = null;
			bool isCanceled = false;

			formPrg.NowAction(FormProgress_CreateDefs.ACTION.AddInfoProSetsAndSetVals);

			// Runs over control rows rather than groups; rows whose group is not targeted are
			// ignored, and a group with several rows is handled once per row.
			foreach (CtrlData_CreateDef ctrlData in ctrlDatas) {
				if (!strTargetGrps.Contains(ctrlData.GrpName)) {
					continue;
				}

				formPrg.NowGrp(ctrlData.GrpName);

				// グループに属するlstProDefの名前
				string lstProDefName = GetLstProSetDefName(
					xmlData, ctrlData.GrpName
				);

				// 図面上の、指定グループの名前を持つプロパティセット名称定義を検索
				// 存在しなければスキップ
				if (!dictProSetDef.Has(lstProDefName, tr)) {
					// Logged with the control row number, so the message points back to the
					// control file line.
					log = new Log() {
						FileType = Log.FILE_TYPE.Ctrl,
						RowNum = ctrlData.RowNum,
						ErrMsg =
							$"キーリスト定義[{lstProDefName}]が作成されていません。" +
							$"オブジェクトへの、グループ[{ctrlData.GrpName}]のプロパティセット追加は" +
							$"スキップされました。"
					};
					logs.Add(log);
					continue;
				}

				// No loaded sheet data means no values can be set for this row.
				if (ctrlData.DictInfoSheetAndDatas == null) {
					log = new Log() {
						FileType = Log.FILE_TYPE.Ctrl,
						RowNum = ctrlData.RowNum,
						ErrMsg =
							$"属性情報ファイルのデータが取得できません。" +
							$"グループ[{ctrlData.GrpName}]の" +
							$"プロパティセットへの値設定はスキップされました。" +
							$"コントロールファイルを確認してください。"
					};
					logs.Add(log);
					continue;
				}

				// dictGrpAndObjs maps group name to (object key → ObjectId) for objects that
				// received the key-list set. A group missing here got no key-list sets, so nothing
				// can be matched.
				if (!dictGrpAndObjs.ContainsKey(ctrlData.GrpName)) {
					log = new Log() {
						FileType = Log.FILE_TYPE.Ctrl,
						RowNum = ctrlData.RowNum,
						ErrMsg =
							$"図面上のオブジェクトにキーリストプロパティセット[{lstProDefName}]が" +
							$"追加されませんでした。" +
							$"オブジェクトへの、グループ[{ctrlData.GrpName}]のプロパティセット追加は" +
							$"スキップされました。"
					};
					logs.Add(log);
					continue;
				}

				// 単独グループのプロパティセット追加進捗度初期化
				formPrg.InitPrgValue(ctrlData.DictLstProDefAndLstData.Count);

				//科目ごとにプロパティセット追加と値付与
				foreach (var keyVal in ctrlData.DictLstProDefAndLstData) {
					//科目ごとにプロパティセット追加と値付与
					try {
						// Each entry of DictLstProDefAndLstData yields one info definition name
						// from xmlData, group and entry key. The entry's AttrType picks the sheet
						// and the template data.
						string infoProSetDefName = GetInfoProSetDefName(
							xmlData,
							ctrlData.GrpName,
							keyVal.Key
						);

						string attrType = keyVal.Value.AttrType;

						// グループに属する属性情報ファイルに
						// ProDefX属性追加するようのプロパティセット定義名取得
						if (!dictProSetDef.Has(
								infoProSetDefName,
								tr
							)) {
							// A missing info definition skips only this entry. The finally block
							// still advances progress.
							log = new Log() {
								FileType = Log.FILE_TYPE.Ctrl,
								RowNum = ctrlData.RowNum,
								ErrMsg =
									$"プロパティセット定義[{infoProSetDefName}]が作成されていません。" +
									$"オブジェクトへのプロパティセット[{infoProSetDefName}]の追加は" +
									$"スキップされました。"
							};
							logs.Add(log);
							continue;
						}

						//図面上で属性情報ファイルに
						//ProDefX属性追加するようのプロパティセット定義オブジェクトを取得
						ObjectId infoProDefObjId = dictProSetDef.GetAt(
							infoProSetDefName
						);

						// 読み込んだ属性情報ファイルの属性種別ごとの
						// ターゲットデータ[TplSheetData]取得
						if (!ctrlData.DictTplSheetAndData.ContainsKey(attrType)) {
							// Logged against the definition file, not the control file, because
							// the template sheet data comes from there.
							log = new Log() {
								CorrectForm = Log.CORRECT_FORM.MngAttrTypeInfo,
								FileName = ctrlData.DefFileName,
								FileType = Log.FILE_TYPE.ProSetDef,
								ErrMsg =
									$"属性種別[{attrType}]のテンプレートシートデータが取得できません。" +
									$"属性種別[{attrType}]のプロパティセットへの" +
									$"値設定はスキップされました。"
							};
							logs.Add(log);
							continue;
						}

						// テンプレートシートから取得した、対象のDefsから
						// 設定対象とするオブジェクトの型を取得
						// それをDxfNameに変換
						Common.GetTargetObjTypes(
							ctrlData.DictAttrTypeAndCondDatas[attrType],
							out List<OBJ_TYPE> objTypes
						);
						// VB.NETからRX指定するC*なdxfNameを処理しやすいように加工
						List<string> targetDxfNames =
							AssignCondData.GetDxfNames_RxCs(objTypes);

						// 属性情報シートのヘッダ行の各列を
						// テンプレートシートデータの列番号に対応付ける
						object[,] arrValInfoSheet = ctrlData.DictInfoSheetAndDatas[
							attrType
						];
						// Maps header columns to template entries. Header text is read from the
						// row just above the first data row, in columns after the key column, up
						// to and including GetLength(1), so the array is indexed from 1. Example:
						// with InfoSheetFirst = (3, 2) the header row is 2, columns 3..n are
						// mapped, data rows are 3..GetLength(0), and keys are read from column 2.
						for (int colInfoSheetNum = Common.PubDefine.InfoSheetFirst.Item2+1;
							colInfoSheetNum <= arrValInfoSheet.GetLength(1);
							colInfoSheetNum++) {
							object objInfoHeader =
								arrValInfoSheet[
									Common.PubDefine.InfoSheetFirst.Item1 - 1,
									colInfoSheetNum
								];

							if (objInfoHeader == null || Common.IsNullOrEmpty(objInfoHeader)) {
								continue;
							}

							// Only the first template entry with a matching InfoHeader is updated.
							// If a header appears twice in the sheet, the later column wins.
							// InfoColNum is stored on the template data held by ctrlData, which
							// SetData_InfoProSet later receives.
							var tplData =
								ctrlData.DictTplSheetAndData[attrType].Item1.
								FirstOrDefault(
									t => t.InfoHeader ==
										objInfoHeader.ToString()
								);
							if (tplData != null) {
								tplData.InfoColNum = colInfoSheetNum;
							}
						}

						// 属性情報シートのInfoHandleにハンドルが
						// あるオブジェクトごとにプロパティセットへの属性値設定
						for (
							int rowInfoSheeNum = Common.PubDefine.InfoSheetFirst.Item1;
							rowInfoSheeNum <= arrValInfoSheet.GetLength(0);
							rowInfoSheeNum++
						) {
							// The handle comes from the first column of this attribute sheet's row.
							object objVal_reasgLstRow =
								arrValInfoSheet[
									rowInfoSheeNum,
									Common.PubDefine.InfoSheetFirst.Item2
								];

							//キーリスト属性空欄は設定不可能
							if (objVal_reasgLstRow == null ||
								Common.IsNullOrEmpty(objVal_reasgLstRow)) {
								// An empty key cell cannot be matched to an object, so the row is
								// only logged.
								log = new Log() {
									CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
									FileName = ctrlData.InfoFileName,
									FileType = Log.FILE_TYPE.AttrInfo,
									SheetName = attrType,
									RowNum = rowInfoSheeNum,
									ColNum =
										Common.PubDefine.InfoSheetFirst.Item2,
									ErrMsg =
										$"属性情報ファイルシート[{attrType}]の" +
										$"対象行の{xmlData.InfoItemName_Reasg.FirstItemName}列が空欄です。" +
										$"この行のオブジェクトへのプロパティセット[{infoProSetDefName}]の" +
										$"追加はスキップされました。"
								};
								logs.Add(log);
							} else {
								string objHandle =
									objVal_reasgLstRow.ToString();

								// [dictGrpAndObjs]と
								// 属性情報シート行の古い[InfoHandle]でマッチできないのはおかしい
								if (!(dictGrpAndObjs[ctrlData.GrpName].
										ContainsKey(objHandle))) {
									// The sheet row names an object that did not receive the
									// group's key-list set, so no info set is attached.
									log = new Log() {
										CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
										FileName = ctrlData.InfoFileName,
										FileType = Log.FILE_TYPE.AttrInfo,
										SheetName = attrType,
										RowNum = rowInfoSheeNum,
										ColNum =
											Common.PubDefine.InfoSheetFirst.Item2,
										ErrMsg =
											$"{xmlData.InfoItemName_Reasg.FirstItemName}[{objHandle}]のオブジェクトに" +
											$"キーリストプロパティセット[{lstProDefName}]が追加されませんでした。" +
											$"この行のオブジェクトへのプロパティセット[{infoProSetDefName}]の" +
											$"追加はスキップされました。"
									};
									logs.Add(log);
								} else {
									// 読み込んだ属性情報シートの行のハンドルに対応した
									// objectID取得
									ObjectId objId = dictGrpAndObjs[ctrlData.GrpName][objHandle];

									// 属性情報ファイルにハンドルが存在しているが
									// 属性情報を付与する対象オブジェクトで
									// でない場合ログ
									if (!targetDxfNames.Contains(
											objId.ObjectClass.DxfName)) {
										// The object exists but its DXF class is not among those
										// derived from the attribute type's conditions. The row is
										// logged and the next row is taken.
										log = new Log() {
											CorrectForm = Log.CORRECT_FORM.AttrInfoViewer,
											FileName = ctrlData.InfoFileName,
											FileType = Log.FILE_TYPE.AttrInfo,
											SheetName = "キーリスト",
											RowNum = rowInfoSheeNum,
											ColNum =
												Common.PubDefine.InfoSheetFirst.Item2,
											ErrMsg =
												$"{xmlData.InfoItemName_Reasg.FirstItemName}[{objHandle}]のオブジェクトは" +
												$"属性付与対象オブジェクト型ではありません。" +
												$"この行のオブジェクトへのプロパティセット[{infoProSetDefName}]の" +
												$"追加はスキップされました。"
										};
										logs.Add(log);
										continue;
									}

									// オブジェクトを書き込みモードで取得
									DBObject dbObject = tr.GetObject(
										objId, OpenMode.ForWrite
									);

									// このオブジェクトが既に持っている
									// プロパティセットを配列で取得
									// 存在のチェックに使うだけ
									ObjectIdCollection proDefObjIdsUsed =
										PropertyDataServices.
											GetPropertySetDefinitionsUsed(
												dbObject
											);

									// アタッチされていなければ追加
									if (!proDefObjIdsUsed.Contains(
											infoProDefObjId)) {
										// プロパティセットを追加
										PropertyDataServices.AddPropertySet(
											dbObject,
											infoProDefObjId
										);
									} else {
										//まだ値がないだけでアタッチされていた
										ObjectId proSetObjId =
											PropertyDataServices.
												GetPropertySet(
													dbObject,
													infoProDefObjId
												);

										// The set is already attached, so its values are cleared
										// before SetData_InfoProSet writes them again from this
										// row. This keeps no stale values from an earlier run.
										var proSetDef = tr.GetObject(
											infoProDefObjId,
											OpenMode.ForRead
										) as PropertySetDefinition;
										//内容再設定初期化
										ClearProVal(
											tr,
											proSetDef,
											proSetObjId
										);
									}

									// プロパティセットのデータ部分と設定した値の紐づけ
									if (!SetData_InfoProSet(
											tr,
											strCurDir,
											dictProSetDef,
											dbObject,
											ctrlData,
											attrType,
											infoProSetDefName,
											arrValInfoSheet,
											rowInfoSheeNum,
											out List<Log> lstLogsSetVal
										)) {
										// Only a false return keeps the logs from
										// SetData_InfoProSet; on success its logs are dropped.
										logs.AddRange(lstLogsSetVal);
									}

									// Sibling objects with the same type and layer receive the
									// same row's values. Only those whose key is in the group's
									// dictionary qualify.
									if (Define.DxfNames_SetObjInNw.Contains(
											objId.ObjectClass.DxfName)) {
										OBJ_TYPE objType = Data.AssignCondData.ConvToObjType_FromObjId(objId);
										// Here continue moves on to the next sheet row, after the
										// source object has already been filled.
										if (objType == OBJ_TYPE.None) {
											continue;
										}

										Entity entity = dbObject as Entity;

										var typedValues = GetTypedVals(
											new List<OBJ_TYPE>() { objType },
											entity.Layer
										);
										if (GetObjIds(ed, typedValues, out ObjectId[] objIds)) {
											if (objIds.Count() > 1) {
												foreach (ObjectId objIdPa in objIds) {
													if (objIdPa == objId) {
														continue;
													}

													DBObject dBObject = tr.GetObject(objIdPa, OpenMode.ForWrite);

													//後々のためにObjIdからハンドルを取得
													string handle =
														GetObjKey(
															xmlData,
															strDocFileName,
															dBObject.Handle.ToString()
														);

													// Uses the key from GetObjKey, built from the
													// drawing file name and handle. Found objects
													// outside the group's dictionary are skipped.
													if (!(dictGrpAndObjs[ctrlData.GrpName].ContainsKey(handle))) {
														continue;
													}

													ObjectIdCollection proDefUseds =
														PropertyDataServices.
															GetPropertySetDefinitionsUsed(
																dBObject
															);
													// Same attach-or-clear step as for the source
													// object, so each sibling ends up with values from
													// this row only.
													if (!proDefUseds.Contains(infoProDefObjId)) {
														// プロパティセットを追加
														PropertyDataServices.AddPropertySet(
															dBObject,
															infoProDefObjId
														);
													} else {
														//まだ値がないだけでアタッチされていた
														ObjectId proSetObjId =
															PropertyDataServices.
																GetPropertySet(
																	dBObject,
																	infoProDefObjId
																);

														var proSetDef = tr.GetObject(
															infoProDefObjId,
															OpenMode.ForRead
														) as PropertySetDefinition;
														//内容再設定初期化
														ClearProVal(
															tr,
															proSetDef,
															proSetObjId
														);
													}

													// プロパティセットのデータ部分と設定した値の紐づけ
													if (!SetData_InfoProSet(
															tr,
															strCurDir,
															dictProSetDef,
															dBObject,
															ctrlData,
															attrType,
															infoProSetDefName,
															arrValInfoSheet,
															rowInfoSheeNum,
															out List<Log> lstLogsSetVal2
														)) {
														logs.AddRange(lstLogsSetVal2);
													}
												}
											}
										}
									}
								}
							}
						}
					} finally {
						// 科目属性付与進捗度【必ずInitする】
						if (!formPrg.UpdatePrgValue()) {
							// The finally block runs even when the entry was skipped by continue,
							// so progress advances once per entry in every case.
							isCanceled = true;
						}
					}

					// Cancel ends the whole method; later control rows are not processed.
					if (isCanceled) {
						//属性追加と値設定を確認しながら行う
						return false;
					}
				}
			}

			// Reached only when no cancel occurred; skipped groups, entries and rows show up only
			// in logs.
			return true;
		}
	}
}
