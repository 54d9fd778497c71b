/*
 * Serves the UPS control page and JSON endpoints that report a unit's power status and send
 * buzzer, self-test and outlet A/B/C commands through OmronUPSApi, using the handle of the
 * instance from UPSInstance.GetUPSInstance. Each command endpoint answers BadRequest when no
 * instance is available. Otherwise it returns a CommonWebResult whose success fields are set
 * locally and whose failure fields go through ConvertUPSErrorCode. Accepted commands are written
 * to the history log with the current login name. For units flagged NotSupportODOS, outlet B and C
 * changes are also stored in the single ShutdownParameters row under MvcGARBEMEXContext.DbLock,
 * and the outlet is commanded back to its stored value if a later step throws anything other than
 * InvalidOperationException.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.Localization;
using GARBEMEX.Common;
using static GARBEMEX.Common.Localization;
using GARBEMEX.Models;
using GARBEMEX.Models.ShutdownData;
using GARBEMEX.Service.Logger;
using GARBEMEX.UpsDataFactory;
using PowerAttendant.Models;

namespace GARBEMEX.Controllers
{
	public class UpsControlController : Controller
	{
		readonly MvcGARBEMEXContext _context;
		readonly IStringLocalizer<UpsControlController> _localizer;
		readonly IHttpContextAccessor _accessor;

		public UpsControlController(MvcGARBEMEXContext context, IStringLocalizer<UpsControlController> localizer, IHttpContextAccessor accessor)
		{
			this._context = context;
			this._localizer = localizer;
			this._accessor = accessor;
		}

		/// <summary>
		/// UPS制御画面
		/// </summary>
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult Index()
		{
			// Index passes the login name to the view, while Partial renders only a partial view;
			// both require authorization.
			ViewData["login"] = PrivilegeController.GetLogin(this._accessor);
			return View();
		}

		/// <summary>
		/// 部分ビューのみを表示する
		/// </summary>
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult Partial()
		{
			return PartialView();
		}

		/// <summary>
		/// UPSの状態を取得する
		/// </summary>
		public IActionResult GetUPSStatus(string serialNum)
		{
			// GlobalSerials and Instances are indexed in parallel, so the serial's position picks
			// its instance; an unknown serial gives -1 and a BadRequest.
			int index = UPSRedundant.GlobalSerials.IndexOf(serialNum);

			if (index == -1)
			{
				return BadRequest();
			}
			else
			{
				UPSInstance upsInstance = UPSRedundant.Instances[index];

				string status;

				// A slot may hold null, which is reported as disconnected. A timeout takes
				// precedence over the last power status, which is otherwise mapped through
				// LocalizationDefine and localized.
				if(upsInstance == null)
				{
					status = this._localizer[LocalizationDefine[Word.UPSDisconnected]];
				}
				else if(upsInstance.IsConnectionTimeout == true)
				{
					status = this._localizer[LocalizationDefine[Word.ConnectionTimeout]];
				}
				else
				{
					status = this._localizer[LocalizationDefine[upsInstance.UPSPowerStatus]];
				}

				// The result is a bare JSON string, not a CommonWebResult like the command actions
				// return.
				return Json(status);
			}
		}
		
		/// <summary>
		/// ブザーコマンド実行
		/// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult ExecBeepBuzzer()
		{
			// Every command action starts from this same accessor; a null result means there is no
			// unit to command, and the request gets BadRequest instead of a JSON body.
			UPSInstance upsInstance = UPSInstance.GetUPSInstance();
			if(upsInstance == null)
			{
				return BadRequest();
			}
			else
			{
				CommonWebResult res = new CommonWebResult();
				// The library's raw return code is compared with UPSLibResult.Success; any other
				// value is handed with res to ConvertUPSErrorCode.
				int ret = OmronUPSApi.BeepBuzzer(upsInstance._UPSHandle);
				if(ret != (int)UPSLibResult.Success)
				{
					// UPS文言ではない（UPSの文言そのまま）
					CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);
				}
				else
				{
					// UPS文言
					res.result = (int)ResultType.Success;
					// The buzzer success response sets no message, unlike the function test below.
					res.type = this._localizer[LocalizationDefine[Word.Information]];

					// History is written only after the unit accepted the command. The content is
					// stored as a LocalizationDefine key with IsContentWord set, not as text
					// already passed through the localizer.
					GARBEMEX.Service.Logger.Logger.LoggingHistory(new HistoryLogger {
																				DateTime = DateTime.Now,
																				Category = Word.UPSControl,
																				Content = LocalizationDefine[Word.PressTheBuzzer],
																				IsContentWord = true,
																				Type = Word.Execute,
																				UserName = PrivilegeController.GetLogin(this._accessor)
					});

				}

				return Json(res);
			}
		}

		/// <summary>
		/// 機能検査コマンド実行
		/// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult ExecFunctionTest()
		{
			UPSInstance upsInstance = UPSInstance.GetUPSInstance();
			if(upsInstance == null)
			{
				return BadRequest();
			}
			else
			{
				CommonWebResult res = new CommonWebResult();
				// Same flow as the buzzer: the library code is checked, and either the error is
				// converted or a success message and an Execute history entry are produced.
				int ret = OmronUPSApi.FunctionTest(upsInstance._UPSHandle);
				if(ret != (int)UPSLibResult.Success)
				{
					// UPS文言ではない（UPSの文言そのまま）
					CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);
				}
				else
				{
					// UPS文言
					res.result = (int)ResultType.Success;
					res.type = this._localizer[LocalizationDefine[Word.Information]];
					res.message = this._localizer[LocalizationDefine[Word.FunctionTestExecuted]];

					GARBEMEX.Service.Logger.Logger.LoggingHistory(new HistoryLogger {
						DateTime = DateTime.Now,
						Category = Word.UPSControl,
						Content = LocalizationDefine[Word.FunctionTestExecutedLog],
						IsContentWord = true,
						Type = Word.Execute,
						UserName = PrivilegeController.GetLogin(this._accessor)
					});

				}

				return Json(res);
			}
		}

		/// <summary>
		/// コンセントＡの設定を切り替える
		/// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult ControlOutletA(bool enable)
		{
			UPSInstance upsInstance = UPSInstance.GetUPSInstance();
			if(upsInstance == null)
			{
				return BadRequest();
			}
			else
			{
				CommonWebResult res = new CommonWebResult();

				// The success wording is filled in before the command is sent. When ret is not
				// Success, this same res goes to ConvertUPSErrorCode along with ret.
				res.result = (int)ResultType.Success;
				res.type = this._localizer[LocalizationDefine[Word.Information]];
				if(enable == true)
				{
					res.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsControlController>(Word.OutputOfOutletA, this._localizer);
				}
				else
				{
					res.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsControlController>(Word.OutputOfOutletA, this._localizer);
				}

				// Outlet A has no NotSupportODOS branch, so its state is only sent to the unit and
				// is not stored in ShutdownParameters here.
				int ret = OmronUPSApi.SetOutputOfOutletA(upsInstance._UPSHandle, enable);
				if(ret != (int)UPSLibResult.Success)
				{
					// UPS文言ではない（UPSの文言そのまま）
					CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);
				}
				else
				{
					// The history entry records only the new state in After; no previous value is
					// captured.
					var historyDatas = new List<HistoryData>();

					historyDatas.Add(new HistoryData {
						DataName = LocalizationDefine[Word.OutputOfOutletA],
						After = LocalizationDefine[enable ? Word.Enable : Word.Disable],
						IsDataWord = true
					});

					Logger.LoggingHistory(new HistoryLogger {
						DateTime = DateTime.Now,
						Category = Word.UPSControl,
						Content = LocalizationDefine[Word.OutputControl],
						IsContentWord = true,
						Type = Word.Change,
						Datas = historyDatas,
						UserName = PrivilegeController.GetLogin(this._accessor)
					});
				}

				return Json(res);
			}
		}

		/// <summary>
		/// コンセントＢの設定を切り替える
		/// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult ControlOutletB(bool enable)
		{
			UPSInstance upsInstance = UPSInstance.GetUPSInstance();
			if(upsInstance == null)
			{
				return BadRequest();
			}
			else
			{
				CommonWebResult res = new CommonWebResult();

				res.result = (int)ResultType.Success;
				res.type = this._localizer[LocalizationDefine[Word.Information]];
				if(enable == true)
				{
					res.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsControlController>(Word.OutputOfOutletB, this._localizer);
				}
				else
				{
					res.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsControlController>(Word.OutputOfOutletB, this._localizer);
				}

				int ret;

				// On units flagged NotSupportODOS, outlet B is stored in the database as well as
				// set on the unit; other units only receive the command.
				if(upsInstance.NotSupportODOS == true)
				{
					// ODOS機能を未対応のUPS機種については、ここで「出力Ｂ」の機能を制御している
					lock(GARBEMEX.Models.MvcGARBEMEXContext.DbLock)
					{
						// The lock serializes this read-modify-write with other code taking
						// DbLock. The context created here is disposed on every return path out of
						// the block.
						using(MvcGARBEMEXContext db = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
						{
							// success stays true until the stored row has been read, and once
							// holds that row's previous OutputSettingB. After success flips to
							// false the outlet may have changed, so the general catch knows to
							// restore once.
							bool success = true;
							bool once = false;
							
							try
							{
								// Single throws InvalidOperationException when there is no row
								// with Id 1 or more than one; that is caught below and reported as
								// a database error before the unit is commanded.
								ShutdownParameter shutdownParameter = db.ShutdownParameters.Single(sp => sp.Id == 1);

								once = shutdownParameter.OutputSettingB;

								success = false;

								shutdownParameter.OutputSettingB = enable;

								ret = OmronUPSApi.SetOutputOfOutletB(upsInstance._UPSHandle, enable);

								if(ret != (int)UPSLibResult.Success)
								{
									// UPS文言ではない（UPSの文言そのまま）
									CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);

									return Json(res);
								}
								else
								{
									// Saving after the command means a refused command returns
									// early with nothing written, and the stored row changes only
									// after the unit accepted the new state; history follows the save.
									db.SaveChanges();

									var historyDatas = new List<HistoryData>();

									historyDatas.Add(new HistoryData {
										DataName = LocalizationDefine[Word.OutputOfOutletB],
										After = LocalizationDefine[enable ? Word.Enable : Word.Disable],
										IsDataWord = true
									});

									Logger.LoggingHistory(new HistoryLogger {
										DateTime = DateTime.Now,
										Category = Word.UPSControl,
										Content = LocalizationDefine[Word.OutputControl],
										IsContentWord = true,
										Type = Word.Change,
										Datas = historyDatas,
										UserName = PrivilegeController.GetLogin(this._accessor)
									});
								}
							}
							catch(InvalidOperationException)
							{
								// This catch sends no command to the unit.
								res.result = (int)ResultType.Error;
								res.type = this._localizer[LocalizationDefine[Word.Error]];
								res.message = this._localizer[LocalizationDefine[Word.DatabaseError]];

								return Json(res);
							}
							catch
							{
								if(success == false)
								{
									// Example: the row holds true and enable is false, so once is
									// true. The unit is switched off, then a step such as
									// SaveChanges throws a non-InvalidOperationException, and this
									// call switches the outlet back on. Its return code is not
									// checked.
									OmronUPSApi.SetOutputOfOutletB(upsInstance._UPSHandle, once);
								}

								res.result = (int)ResultType.Error;
								res.type = this._localizer[LocalizationDefine[Word.Error]];
								res.message = this._localizer[LocalizationDefine[Word.DatabaseError]];

								return Json(res);
							}
						}
					}
				}
				else
				{
					// Units with ODOS support take the plain path: command, then error conversion
					// or a history entry, with nothing stored.
					ret = OmronUPSApi.SetOutputOfOutletB(upsInstance._UPSHandle, enable);

					if(ret != (int)UPSLibResult.Success)
					{
						// UPS文言ではない（UPSの文言そのまま）
						CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);
					}
					else
					{
						var historyDatas = new List<HistoryData>();

						historyDatas.Add(new HistoryData {
							DataName = LocalizationDefine[Word.OutputOfOutletB],
							After = LocalizationDefine[enable ? Word.Enable : Word.Disable],
							IsDataWord = true
						});

						Logger.LoggingHistory(new HistoryLogger {
							DateTime = DateTime.Now,
							Category = Word.UPSControl,
							Content = LocalizationDefine[Word.OutputControl],
							IsContentWord = true,
							Type = Word.Change,
							Datas = historyDatas,
							UserName = PrivilegeController.GetLogin(this._accessor)
						});

					}
				}
				// Reached by the non-ODOS path and by a successful NotSupportODOS path; the error
				// paths inside the lock have already returned.
				return Json(res);
			}
		}

		/// <summary>
		/// コンセントＣの設定を切り替える
		/// </summary>
		[Microsoft.AspNetCore.Mvc.HttpPost]
		[Microsoft.AspNetCore.Authorization.Authorize]
		public IActionResult ControlOutletC(bool enable)
		{
			UPSInstance upsInstance = UPSInstance.GetUPSInstance();
			if(upsInstance == null)
			{
				return BadRequest();
			}
			else
			{
				CommonWebResult res = new CommonWebResult();

				res.result = (int)ResultType.Success;
				res.type = this._localizer[LocalizationDefine[Word.Information]];
				if(enable == true)
				{
					res.message = CommonDefine.MakeSentenceFor_IsEnabled<UpsControlController>(Word.OutputOfOutletC, this._localizer);
				}
				else
				{
					res.message = CommonDefine.MakeSentenceFor_IsDisabled<UpsControlController>(Word.OutputOfOutletC, this._localizer);
				}

				int ret;

				// Outlet C repeats the outlet B handling. NotSupportODOS units store
				// OutputSettingC in the same row under DbLock, while others only receive the
				// command.
				if(upsInstance.NotSupportODOS == true)
				{
					// ODOS機能を未対応のUPS機種については、ここで「出力Ｃ」の機能を制御している
					lock(GARBEMEX.Models.MvcGARBEMEXContext.DbLock)
					{
						using(MvcGARBEMEXContext db = new MvcGARBEMEXContext(CommonDefine.GetDbContextOptions()))
						{
							bool success = true;
							bool once = false;

							try
							{
								// A missing or duplicated Id 1 row raises
								// InvalidOperationException here and yields a database error
								// without commanding the unit.
								ShutdownParameter shutdownParameter = db.ShutdownParameters.Single(sp => sp.Id == 1);

								once = shutdownParameter.OutputSettingC;

								// From here the outlet may change. A later failure other than
								// InvalidOperationException therefore resends once, the previously
								// stored OutputSettingC.
								success = false;

								shutdownParameter.OutputSettingC = enable;

								ret = OmronUPSApi.SetOutputOfOutletC(upsInstance._UPSHandle, enable);

								if(ret != (int)UPSLibResult.Success)
								{
									// UPS文言ではない（UPSの文言そのまま）
									CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);

									return Json(res);
								}
								else
								{
									// Saved only after the unit accepted the command, so on the
									// success path the stored row and the outlet agree.
									db.SaveChanges();

									var historyDatas = new List<HistoryData>();

									historyDatas.Add(new HistoryData {
										DataName = LocalizationDefine[Word.OutputOfOutletC],
										After = LocalizationDefine[enable ? Word.Enable : Word.Disable],
										IsDataWord = true
									});

									Logger.LoggingHistory(new HistoryLogger {
										DateTime = DateTime.Now,
										Category = Word.UPSControl,
										Content = LocalizationDefine[Word.OutputControl],
										IsContentWord = true,
										Type = Word.Change,
										Datas = historyDatas,
										UserName = PrivilegeController.GetLogin(this._accessor)
									});
								}
							}
							catch(InvalidOperationException)
							{
								res.result = (int)ResultType.Error;
								res.type = this._localizer[LocalizationDefine[Word.Error]];
								res.message = this._localizer[LocalizationDefine[Word.DatabaseError]];

								return Json(res);
							}
							catch
							{
								// Restores the stored value only if the row had been read; the
								// return code of the restore is ignored.
								if(success == false)
								{
									OmronUPSApi.SetOutputOfOutletC(upsInstance._UPSHandle, once);
								}

								res.result = (int)ResultType.Error;
								res.type = this._localizer[LocalizationDefine[Word.Error]];
								res.message = this._localizer[LocalizationDefine[Word.DatabaseError]];

								return Json(res);
							}
						}
					}
				}
				else
				{
					// Plain path for units with ODOS support; the outlet state is not stored.
					ret = OmronUPSApi.SetOutputOfOutletC(upsInstance._UPSHandle, enable);

					if(ret != (int)UPSLibResult.Success)
					{
						// UPS文言ではない（UPSの文言そのまま）
						CommonDefine.ConvertUPSErrorCode<UpsControlController>(ret, res, this._localizer);
					}
					else
					{
						var historyDatas = new List<HistoryData>();

						historyDatas.Add(new HistoryData {
							DataName = LocalizationDefine[Word.OutputOfOutletC],
							After = LocalizationDefine[enable ? Word.Enable : Word.Disable],
							IsDataWord = true
						});

						Logger.LoggingHistory(new HistoryLogger {
							DateTime = DateTime.Now,
							Category = Word.UPSControl,
							Content = LocalizationDefine[Word.OutputControl],
							IsContentWord = true,
							Type = Word.Change,
							Datas = historyDatas,
							UserName = PrivilegeController.GetLogin(this._accessor)
						});
					}
				}

				// Returns res with the prefilled success wording, or res as left by
				// ConvertUPSErrorCode on a failure code.
				return Json(res);
			}
		}
	}
}
