public static partial class DataHandler
{
	public static void LoadMail(TorbeLor.dMail[] mails, bool bupdatecount, bool bserver)
	{
		// A null input becomes an empty array, so Mails is never null after this call.
		if (mails == null)
			mails = new TorbeLor.dMail[0];
		Mails = mails;
		// MailCount follows the array length only when asked. Otherwise it keeps the count given
		// by SetMailCount.
		if (bupdatecount)
			MailCount = Mails.Length;
		// A server load pushes the next refresh five minutes ahead. A local load leaves the
		// deadline as it was.
		if (bserver)
			MailRefreshTime = TimeUtils.Now().AddMinutes(5);
	}

	public static void LoadMailRead(TorbeLor.dMail[] reads, bool bserver)
	{
		if (reads == null)
			reads = new TorbeLor.dMail[0];
		MailReads = reads;
		if (bserver)
			MailReadRefreshTime = TimeUtils.Now().AddMinutes(5);
	}

	//실서버 카운트와 비교해서 업데이트
	public static void SetMailCount(int icnt)
	{
		MailCount = icnt;
		// Setting the refresh time to now marks the cached list as due, whenever the reported
		// count differs from its length.
		if (Mails != null && MailCount != Mails.Length)
			MailRefreshTime = TimeUtils.Now();
	}

	public static void UpdateMailReadTime()
	{
		if (MailReads != null)
			MailReadRefreshTime = TimeUtils.Now();
	}

	public static TorbeLor.dMail[] GetMails()
	{
		return Mails;
	}

	public static TorbeLor.dMail[] GetMailReads()
	{
		return MailReads;
	}

	public static TorbeLor.dMail GetMailByIndex(int itype, int index)
	{
		if (Mails == null)
			return null;

		// itype 0 reads the unread list and any other value reads MailReads. Both paths return
		// null while Mails itself is null.
		if (itype == 0)
		{
			if (index >= Mails.Length)
				return null;
			return Mails[index];
		}
		else
		{
			if (MailReads == null || index >= MailReads.Length)
				return null;
			return MailReads[index];
		}
	}

	public static TorbeLor.dMail GetMailByIndex(int index)
	{
		if (Mails == null || index >= Mails.Length)
			return null;

		return Mails[index];
	}

	public static TorbeLor.dMail GetMailReadByIndex(int index)
	{
		if (MailReads == null || index >= MailReads.Length)
			return null;

		return MailReads[index];
	}
}
