namespace Core.Services
{
    /// <summary>
    /// Names are ISO 639-1 codes. Values are implicit, so reordering renumbers every later
    /// language.
    /// </summary>
    public enum LanguageCode
    {
        ru, // russia
		en, // english
		es, // spanish
		pt, // brazil
		de, // germany
		fr, // french
		hi, // hindi
		ar, // arabic
		zh, // china
		it, // italian
		ko, // korean
		ja, // japan
		tr, // turkish
		id, // indonesia
		pl, // polish
		no, // norwegia
		af,
		ca,
		cs, // czeh
		nl, // netherlands
		fa,
		fi, // finland
		el, // greek
		he, // hebrew
		hu, // hungy
		@is, // icelend
		lv, // latvia
		lt, // lithuania
		ro, // romanian
		sr, // serbian
		sk, // slovakia
		sl, // slovenia
		sv, // sweden
		th, // thai
		uk, // ukraine
		vi, // vietnam
		da, // denmark
		et, // estonia
		be, // belarus
		kk, // kazakhstan
		uz, // uzbekistan
		fo, // faroe
    }
}
