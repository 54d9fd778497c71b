/*
 * Picks the landing page: anonymous users, and logged-in users without a ReturnUrl, get the view.
 * Logged-in users with a local ReturnUrl are redirected there.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;

namespace GARBEMEX.Controllers
{
	public class TopController : Controller
	{
		readonly IHttpContextAccessor _accessor;

		public TopController (IHttpContextAccessor accessor)
		{
			this._accessor = accessor;
		}

		/// <summary>
		/// 相応画面遷移
		/// </summary>
		public IActionResult Index(string ReturnUrl)
		{
			// ユーザー名取得
			ViewData["login"] = PrivilegeController.GetLogin(this._accessor);
			// 未ログイン時
			if(ViewData["login"]==null)
			{
				return View();
			}
			else
			{
				// ReturnURLなしで画面を表示した場合
				if(string.IsNullOrEmpty(ReturnUrl))
				{
					return View();
				}
				else  // ReturnURLありで画面を表示した場合
				{
					// A ReturnUrl that Url.IsLocalUrl rejects, such as an absolute address on
					// another host, is ignored and the view is shown.
					if(Url.IsLocalUrl(ReturnUrl))
					{
						return Redirect(ReturnUrl);
					}
					return View();
				}
			}
		}

		public IActionResult TopChart()
		{
			return PartialView();
		}
	}
}
