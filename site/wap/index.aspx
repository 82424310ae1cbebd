<%@ Page Language="C#" Inherits="wap_index" %>
