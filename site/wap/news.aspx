<%@ Page Language="C#" Inherits="wap_news" %>
