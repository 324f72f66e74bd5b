/*
 * Entry point for an ENC update request. It checks the request, then asks the user for the week
 * and the way to send it, passing the publication count. It stops if TryAsk returns false.
 * Otherwise it hands the publications, week and year to the update controller for the chosen
 * communication option.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Chartplanner.Helper.Net;
using Chartplanner.Model;

namespace Chartplanner.Services.EncUpdateService.Controller
{
	public class RequestUpdateRequest
	{
		[Required]
		public List<Publication> Publications { get; set; }
	}

	public class EncUpdateManager : IEncUpdateManager
	{
		public void RequestUpdate(RequestUpdateRequest request)
		{
			// Only the request is checked; a null Publications list would fail at .Count below.
			Check.Argument.IsNotNull(request, nameof(request));

			EncUpdateFactory factory = new EncUpdateFactory();

			if (factory.Functions.AskForWeekNumber.TryAsk(out AskForWeekNumberResponse askForWeekResponse, request.Publications.Count) == false)
			{ return; }

			factory.Functions.GetUpdateController(askForWeekResponse.CommunicationOption)
				.Get(new GetUpdateRequest
				{ FromWeek = askForWeekResponse.WeekNumber, FromYear = askForWeekResponse.YearNumber, Publications = request.Publications });
		}
	}
}
